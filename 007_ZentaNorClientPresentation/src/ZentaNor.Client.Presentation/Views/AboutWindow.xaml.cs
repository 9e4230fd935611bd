namespace ZentaNor.Client.Presentation.Views
{
    using System.Diagnostics;
    using System.Reflection;
    using System.Windows;

    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow
    {
        /// <summary>
        /// ProductVersion is read from the entry assembly's file, so this shows the host
        /// executable's version rather than this library's.
        /// </summary>
        public AboutWindow()
        {
            this.InitializeComponent();
            var version = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
            this.txtVersion.Text = version.ProductVersion;
        }

        /// <summary>
        /// Opens the licensing article through the shell.
        /// </summary>
        private void LicensingClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start("https://support.vendor.example/s/article/205090484");
            }
            catch // fake-catch! All possible exceptions will be ignored
            {
                // nothing to do with it because this is undesirable for the user
            }
        }
    }
}
