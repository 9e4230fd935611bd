/*
 * Backs a dialog asking the user to log in. It supplies the localized message, a warning icon, and
 * a link command that closes the dialog with true.
 */
using System;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Presentation.Properties;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class RequestLoginMessageViewModel : DialogReactiveObject
    {
        private const string NOTIFICATION_STATUS_WARNING_URI = "pack://application:,,,/ZentaNor;component/Images/Warning48.png";

        public RequestLoginMessageViewModel()
        {
            LinkCommand = ReactiveCommand.Create().OnExecuteCompleted(_ => { CloseDialogCommand.Execute(true); }, null);
        }

        public IReactiveCommand<object> LinkCommand { get; private set; }

        public BitmapSource MessageIcon => messageIcon.Value;

        public string Message => Resources.ActiveXLoginMessage;

        /// <summary>
        /// Loaded once on first use and frozen so the shared image can be used across threads.
        /// </summary>
        static readonly Lazy<BitmapImage> messageIcon = new Lazy<BitmapImage>(() =>
        {
            var image = new BitmapImage(new Uri(NOTIFICATION_STATUS_WARNING_URI));
            image.Freeze();
            return image;            
        });
    }
}
