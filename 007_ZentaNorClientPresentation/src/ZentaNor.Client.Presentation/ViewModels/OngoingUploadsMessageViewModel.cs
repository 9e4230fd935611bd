/*
 * Provides a warning dialog's message text, a topmost-window flag and a warning icon that is
 * loaded once on first use and then shared.
 */
using System;
using System.Windows.Media.Imaging;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class OngoingUploadsMessageViewModel : DialogReactiveObject
    {
        private const string NOTIFICATION_STATUS_WARNING_URI = "pack://application:,,,/ZentaNor;component/Images/Warning48.png";
        
        public OngoingUploadsMessageViewModel(bool isTopMostWindow, string customMessage = null)
        {
            this.IsTopMostWindow = isTopMostWindow;
            // A null or empty custom message falls back to the OngoingUploadsMessage resource
            // text.
            this.Message = string.IsNullOrEmpty(customMessage) ? Properties.Resources.OngoingUploadsMessage : customMessage;
        }

        private static readonly Lazy<BitmapSource> statusIcon = new Lazy<BitmapSource>(() =>
        {
            var icon = new BitmapImage(new Uri(NOTIFICATION_STATUS_WARNING_URI));
            // Freezing makes the bitmap read-only, so every instance and any thread can share it.
            icon.Freeze();
            return icon;
        });

        public BitmapSource StatusIcon => statusIcon.Value;

        public bool IsTopMostWindow {get; private set;}
        public string Message {get; private set;}
    }
}
