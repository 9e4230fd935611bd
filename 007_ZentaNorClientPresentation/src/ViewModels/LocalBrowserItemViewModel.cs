/*
 * View model for the single entry that stands for the local computer in a browser tree. It shows a
 * localized name and a shared computer icon, is never a container, and refuses to list children.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Unity.Utility;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models;
using ZentaNor.Client.Presentation.Interfaces;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using System.Windows.Media.Imaging;
using ValidationResult = Microsoft.Practices.EnterpriseLibrary.Validation.ValidationResult;
using System.Windows;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class LocalBrowserItemViewModel : ItemViewModel
    {
        private const string COMPUTER_ICON_URI = "pack://application:,,,/ZentaNor.Client.Presentation;component/Images/computer.png";
        /// <summary>
        /// Built once on first use and frozen, so every instance shares one immutable image that
        /// can also be read from other threads.
        /// </summary>
        private static readonly Lazy<BitmapImage> computerIcon = new Lazy<BitmapImage>(() =>
        {
            var image = new BitmapImage(new Uri(COMPUTER_ICON_URI));
            image.Freeze();
            return image;
        });

        public LocalBrowserItemViewModel(IUnityContainer container, INdFileExplorerAdapter adapter) : base(container, adapter, null, null, false)
        {
        }

        public override bool IsContainer { get { return false; } }

        public override string Name => Resources.LocalPcBrowserTitle;

        /// <summary>
        /// Because the item is not a container, a request for children throws NotSupportedException
        /// rather than returning a list.
        /// </summary>
        protected override Task<List<StorageItemInfo>> GetChildrenModels(bool includeNonContainerItems, string operationId)
        {
            throw new NotSupportedException();
        }

        protected override BitmapSource CreateImage(bool smallIcon)
        {
            // Both sizes get the same image; smallIcon is not consulted.
            return computerIcon.Value;
        }
    }
}
