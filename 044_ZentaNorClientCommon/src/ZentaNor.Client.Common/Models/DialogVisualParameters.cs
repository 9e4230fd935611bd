/*
 * Sizes and splitter positions for dialogs, with static presets. Each preset getter builds a new
 * instance, so callers can change the result without altering the defaults. The constructor sets a
 * 960 by 600 base with splitter 230, address-bar splitter 200 and five column widths, and each
 * preset overrides only some of these.
 */
namespace ZentaNor.Client.Common.Models
{
    public class DialogVisualParameters
    {
        public DialogVisualParameters()
        {
            this.Height = 600;
            this.Width = 960;
            this.SplitterPosition = 230;
            // Five widths, one per attribute column in order, in a fresh array for each instance.
            this.AttributesColumnSizes = new[] { 320, 44, 103, 100, 100 };
            this.AddressBarSearchSplitterPosition = 200;
        }

        /// <summary>
        /// The open, save and insert-attachment presets are the same as the constructor defaults.
        /// </summary>
        public static DialogVisualParameters OpenDialogDefault
        {
            get { return new DialogVisualParameters(); }
        }

        public static DialogVisualParameters SaveDialogDefault
        {
            get { return new DialogVisualParameters(); }
        }

        public static DialogVisualParameters InsertAttachmentDialogDefault
        {
            get { return new DialogVisualParameters(); }
        }

        public static DialogVisualParameters OutlookSaveDialogDefault
        {
            get
            {
                // Only this preset sets LocationPanelSplitterPosition; in every other preset it
                // stays 0.
                return new DialogVisualParameters()
                {
                    Height = 575,
                    Width = 980,
                    SplitterPosition = 260,
                    LocationPanelSplitterPosition = 290
                };
            }
        }

        public static DialogVisualParameters OutlookSendAndFileDialogDefault
        {
            get
            {
                return new DialogVisualParameters()
                {
                    Height = 500,
                    Width = 775,
                    SplitterPosition = 290
                };
            }
        }

        public static DialogVisualParameters MultipleSelectedDocumentsVersionsDialog
        {
            get
            {
                // Keeps the default splitter positions and column widths; only the size changes.
                return new DialogVisualParameters()
                {
                    Height = 485,
                    Width = 900
                };
            }
        }

        public double Height { get; set; }

        public double Width { get; set; }

        public double SplitterPosition { get; set; }

        public double LocationPanelSplitterPosition { get; set; }

        public double AddressBarSearchSplitterPosition { get; set; }

        public int SearchCriteria { get; set; }

        public FolderContentViewStyle FolderContentViewStyle { get; set; }

        public int[] AttributesColumnSizes { get; set; }
    }
}
