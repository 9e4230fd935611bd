using System;
using System.Windows;

namespace ZentaNor.Client.Presentation.Views
{
    [Obsolete("Should be remove during .NET web browser dependency elimination.")]
    public partial class EmbeddedNetWebBrowserLoginForm
    {
        public EmbeddedNetWebBrowserLoginForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Brings focus back to the login dialog when it is loaded.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Activate();
        }

        private void EmbeddedNetWebBrowserLoginForm_OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Releases the hosted browser when the form unloads; this form instance cannot show it
            // again afterwards.
            WebBrowser.Dispose();
        }
    }
}
