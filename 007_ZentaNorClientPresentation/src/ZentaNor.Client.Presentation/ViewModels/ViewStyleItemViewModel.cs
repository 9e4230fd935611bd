/*
 * Describes one selectable view style: a title, a style value and an image path, with the bitmap
 * for that path loaded only when Image is first read.
 */
using System;
using System.Reactive.Linq;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Models;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class ViewStyleItemViewModel : ReactiveObject
    {
        private string imageSource;
        private Lazy<BitmapImage> styleImage;

        public ViewStyleItemViewModel()
        {
            this.WhenAnyValue(vm => vm.ImageSource).Where(imageSource => imageSource != null).Subscribe(imageSource =>
            {
                styleImage = new Lazy<BitmapImage>(() =>
                {
                    BitmapImage result = new(new Uri(ImageSource));
                    // Freezing makes the bitmap read-only, so WPF can share it across threads.
                    result.Freeze();
                    return result;
                });
            });
        }

        /// <summary>
        /// Null until a non-null ImageSource has been set; replacing the path swaps the loader but
        /// raises no change notification for Image.
        /// </summary>
        public BitmapImage Image => styleImage?.Value;

        public string Title { get; set; }

        public string ImageSource
        {
            get => imageSource;
            set => this.RaiseAndSetIfChanged(ref imageSource, value);
        }

        public FolderContentViewStyle ViewStyle { get; set; }
    }
}
