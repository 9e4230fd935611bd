/*
 * Holds a dialog's layout: its height and width, several splitter positions, column widths keyed
 * by standard attribute name, and view options. The constructor fills the shared defaults: 960 by
 * 600, the main and grouped-profile splitters at 230, and the address-bar splitter at 200. Each
 * static preset property builds a new instance through that constructor and overrides only the
 * values that differ for its dialog. Because each getter returns a new object, a caller can change
 * the result without affecting later reads of the same preset.
 */
using System.Collections.Generic;

namespace ZentaNor.Client.Common.Contracts.Models
{
    public class DialogVisualParameters
    {
        /// <summary>
        /// Members not set here keep their type defaults: LocationPanelSplitterPosition and
        /// SearchCriteria are 0, the enum properties hold their zero value, and
        /// VersionsPaneVisualParameters is null.
        /// </summary>
        public DialogVisualParameters()
        {
            Height = 600;
            Width = 960;
            SplitterPosition = 230;
            GroupedProfileSpliterPosition = 230;
            // The keys are enum member names produced by ToString, so lookups must use that exact
            // spelling. For example, "ModifiedDate" maps to a width of 103.
            AttributesColumnSizes = new Dictionary<string, int> 
            {
                { StandartProfileAttributeType.Name.ToString(), 320 },
                { StandartProfileAttributeType.Path.ToString(), 100 },
                { StandartProfileAttributeType.Versions.ToString(), 44 },
                { StandartProfileAttributeType.ModifiedDate.ToString(), 103 },
                { StandartProfileAttributeType.DocId.ToString(), 100 },
                { StandartProfileAttributeType.DocumentType.ToString(), 100 }
            };

            AddressBarSearchSplitterPosition = 200;
        }

        public static DialogVisualParameters OpenDialogDefault
        {
            get { return new DialogVisualParameters(); }
        }

        /// <summary>
        /// The open, save and insert-attachment presets are identical to the plain constructor
        /// output.
        /// </summary>
        public static DialogVisualParameters SaveDialogDefault
        {
            get { return new DialogVisualParameters(); }
        }

        public static DialogVisualParameters InsertAttachmentDialogDefault
        {
            get { return new DialogVisualParameters(); }
        }

        public static DialogVisualParameters SelectLocationDialogDefault
        {
            get
            {
                // The object initializer runs after the constructor, so only height, width and the
                // address-bar splitter change. The column sizes and the other splitters keep their
                // constructor values.
                return new DialogVisualParameters
                {
                    Height = 500,
                    Width = 630,
                    AddressBarSearchSplitterPosition = 150
                };
            }
        }

        public static DialogVisualParameters OutlookSaveDialogDefault
        {
            get
            {
                // This is the only preset that sets LocationPanelSplitterPosition; every other
                // preset leaves it at 0.
                return new DialogVisualParameters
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
                return new DialogVisualParameters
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
                return new DialogVisualParameters
                {
                    Height = 485,
                    Width = 900
                };
            }
        }

        public static DialogVisualParameters InfoDialogDefault
        {
            get
            {
                return new DialogVisualParameters
                {
                    Height = 350,
                    Width = 330
                };
            }
        }

        /// <summary>
        /// Returns a versions-pane preset rather than a dialog preset; the pane starts open with
        /// its splitter at 230.
        /// </summary>
        public static VersionsPaneVisualParameters VersionPaneDefault
        {
            get
            {
                return new VersionsPaneVisualParameters
                {
                    IsOpened = true,
                    SplitterPosition = 230
                };
            }
        }

        public double Height { get; set; }
        public double Width { get; set; }
        public double SplitterPosition { get; set; }
        public double LocationPanelSplitterPosition { get; set; }

        public Dictionary<string, int> AttributesColumnSizes { get; set; }
        public double AddressBarSearchSplitterPosition { get; set; }
        public int SearchCriteria { get; set; }

        public FolderContentViewStyle FolderContentViewStyle { get; set; }
        public InsertAttachmentType InsertAttachmentType { get; set; }
        private double groupedProfileSpliterPosition;

        /// <summary>
        /// A stored 0 reads back as 230, so an instance whose backing field was never set, or was
        /// set to 0, still yields a usable splitter position.
        /// </summary>
        public double GroupedProfileSpliterPosition
        {
            get
            {
                if (groupedProfileSpliterPosition == 0)
                    return 230;
                else
                    return groupedProfileSpliterPosition;
            }
            set
            {
                groupedProfileSpliterPosition = value;
            }
        }
        /// <summary>
        /// The constructor leaves this null, and none of the presets here fill it.
        /// </summary>
        public VersionsPaneVisualParameters VersionsPaneVisualParameters { get; set; }
    }
}
