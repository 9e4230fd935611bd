/*
 * Navigation-tree entry for the local computer, with a fixed id, a localized name and no container
 * behavior. Small and large images both return the same icon, which is loaded once and shared by
 * all instances.
 */
using System;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Presentation.Properties;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation
{
    public class LocalBrowserItemViewModel : ItemViewModel
    {
        private const String COMPUTER_ICON_URI = "pack://application:,,,/ZentaNor;component/Images/computer.png";

        public LocalBrowserItemViewModel() : base(false)
        {
        }

        public override string Id => "Computer";
        public override bool IsContainer => false;

        public override string Name => Resources.LocalPcBrowserTitle;

        protected override BitmapSource CreateImage(Boolean smallIcon)
        {
            return computerIcon.Value;
        }

        /// <summary>
        /// The icon is loaded on first use and frozen, which makes it read-only and lets WPF share
        /// it across threads and instances.
        /// </summary>
        private static readonly Lazy<BitmapImage> computerIcon = new Lazy<BitmapImage>(() =>
        {
            var icon = new BitmapImage(new Uri(COMPUTER_ICON_URI));
            icon.Freeze();
            return icon;
        });
    }
}
