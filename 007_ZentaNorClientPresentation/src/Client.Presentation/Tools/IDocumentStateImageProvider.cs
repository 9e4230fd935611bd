using System.Windows.Media.Imaging;

namespace ZentaNor.Client.Presentation.Tools
{
    /// <summary>
    /// Returns WPF bitmaps, so results can be bound directly as image sources.
    /// </summary>
    public interface IDocumentStateImageProvider
    {
        /// <summary>
        /// Returns document state image
        /// </summary>
        /// <param name="state">Document state</param>
        /// <returns>Document state image</returns>
        BitmapSource GetImage(DocumentState state);
    }
}
