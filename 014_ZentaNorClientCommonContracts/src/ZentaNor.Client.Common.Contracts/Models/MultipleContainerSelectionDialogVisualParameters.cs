/*
 * Carries the width, height and splitter position of a multiple container selection dialog.
 */
namespace ZentaNor.Client.Common.Contracts.Models
{
    public class MultipleContainerSelectionDialogVisualParameters
    {
        /// <summary>
        /// Sets all three values at construction. Each one stays settable afterwards.
        /// </summary>
        public MultipleContainerSelectionDialogVisualParameters(int width, int height, double splitterPosition)
        {
            Width = width;
            Height = height;
            SplitterPosition = splitterPosition;
        }
        public int Width { get; set; }
        public int Height { get; set; }
        public double SplitterPosition { get; set; }
    }
}
