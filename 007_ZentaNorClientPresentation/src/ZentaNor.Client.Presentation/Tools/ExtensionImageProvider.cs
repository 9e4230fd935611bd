using System.Collections.Concurrent;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ZentaNor.Client.Presentation.Tools
{
    /// <summary>
    /// The icons of documents by their file extension, small (16 px) or large (32 px). The icon images are not part of
    /// the sources: each one is a blank placeholder of its size.
    /// </summary>
    public static class ExtensionImageProvider
    {
        private const int SmallIconSize = 16;
        private const int LargeIconSize = 32;

        private static readonly ConcurrentDictionary<string, BitmapSource> images = new ConcurrentDictionary<string, BitmapSource>();

        public static BitmapSource GetImage(string extension, bool smallIcon = true)
        {
            var key = (extension ?? string.Empty).TrimStart('.').ToLowerInvariant() + (smallIcon ? "/small" : "/large");
            return images.GetOrAdd(key, _ => CreatePlaceholder(smallIcon ? SmallIconSize : LargeIconSize));
        }

        /// <summary>Makes a transparent square image of the given size.</summary>
        internal static BitmapSource CreatePlaceholder(int size)
        {
            var image = BitmapSource.Create(size, size, 96, 96, PixelFormats.Bgra32, null, new byte[size * size * 4], size * 4);
            image.Freeze();
            return image;
        }
    }
}
