/*
 * One row in the root item errors dialog, holding a path, error text and an icon. The icon is
 * created lazily on the first read of Image, so Path and IsFolder must be set before then. Later
 * changes to them do not refresh the cached image.
 */
using System;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Tools;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentImport
{
    public class RootItemErrorEntryViewModel : ViewModelReactiveObject
    {
        private readonly IFileInfoHelper fileInfoHelper;
        private readonly Lazy<BitmapSource> image;

        public RootItemErrorEntryViewModel(IFileInfoHelper fileInfoHelper)
        {
            this.fileInfoHelper = fileInfoHelper;
            image = new Lazy<BitmapSource>(CreateImage);
        }

        public string Path { get; set; }

        public string Error { get; set; }

        public bool IsFolder { get; set; }

        public BitmapSource Image => image.Value;

        private BitmapSource CreateImage()
        {
            return IsFolder
                       ? NdImageProvider.GetImage(StorageItemType.Folder)
                       : ExtensionImageProvider.GetImage(fileInfoHelper.GetFileExtension(Path));
        }
    }
}
