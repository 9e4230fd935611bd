using System;
using System.Reactive.Linq;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Infrastructure;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
	/// <summary>
	/// View model class for the invalid ActiveX version message window dialog view 
	/// </summary>
	public class InvalidActiveXVersionMessageWindowViewModel
	{
		private const string NOTIFICATION_STATUS_WARNING_URI = "pack://application:,,,/ZentaNor;component/Images/Warning48.png";
		private const string DOWNLOAD_URI_FORMAT = "https://{0}/neWeb2/apps/newebcl.msi";

		private readonly string downloadUrl;

		/// <summary>
		/// Initializes a new instance of the <see cref="InvalidActiveXVersionMessageWindowViewModel"/> class
		/// </summary>
		/// <param name="hostSettingsProvider">Host settings provider</param>
		/// <param name="processHelper">Object for processes management</param>
		/// <param name="exceptionLogger">Encapsulates logging mechanism</param>
		public InvalidActiveXVersionMessageWindowViewModel(
			IHostSettingsProvider hostSettingsProvider,
			IProcessesHelper processHelper,
			IExceptionLogger exceptionLogger)
		{
			downloadUrl = string.Format(DOWNLOAD_URI_FORMAT, hostSettingsProvider.GetCurrentSettings().Name);

			LinkCommand = ReactiveCommand.Create();
			LinkCommand
				.SubscribeSafe(_ => OnLinkClick(processHelper), exceptionLogger);
		}

		/// <summary>
		/// Handles clicks on hyper link
		/// </summary>
		/// <param name="processHelper">Object for processes management</param>
		private void OnLinkClick(IProcessesHelper processHelper)
		{
			processHelper.StartProcess(downloadUrl);
		}

		/// <summary>
		/// Command handling clicks on hyper link
		/// </summary>
		public IReactiveCommand<object> LinkCommand { get; private set; }

		/// <summary>
		/// Icon displayed (warning icon)
		/// </summary>
		public BitmapSource MessageIcon { get { return messageIcon.Value; } }

		/// <summary>
		/// Displayed message
		/// </summary>
		public string Message { get { return Properties.Resources.InvalidVersionOfActiveXMessage; } }

		/// <summary>
		/// Generates the message's icon
		/// </summary>
		private static readonly Lazy<BitmapImage> messageIcon = new Lazy<BitmapImage>(
			() =>
			{
				// Pack URI that resolves the image inside the ZentaNor assembly's resources.
				var result = new BitmapImage(new Uri(NOTIFICATION_STATUS_WARNING_URI));
				// Freezing makes the image read-only, so the single instance shared by every view
				// model can be used from any thread. This matters if it is first created off the
				// UI thread.
				result.Freeze();

				return result;
			});
	}
}
