/*
 * A login window that, once loaded, forces creation of its native window handle and then brings
 * itself to the foreground.
 */
using System.Windows;
using System.Windows.Interop;

namespace ZentaNor.Client.Presentation.Views
{
	public partial class LoginForm : Window
	{
		public LoginForm()
		{
			InitializeComponent();
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			WindowInteropHelper interop = new WindowInteropHelper(this);

			interop.EnsureHandle();
			Activate();
		}
	}
}
