/*
 * Data-contract command for a save-as step that records the initial file name, the target file
 * name and the chosen format filter item. The constructor takes them in a different order from the
 * assignments, but each value lands in its matching property.
 */
using System.Runtime.Serialization;

using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.Common.Models;

namespace ZentaNor.Client.Common.AfterSaveCommands.Model
{
    [DataContract]
    public class SaveAsDocumentCommand : BaseAfterSaveCommand
    {
        public SaveAsDocumentCommand()
        {
        }

        public SaveAsDocumentCommand(string initialFileName, string saveFileName, DocumentTypeFilterItem saveFormat)
        {
            SaveFileName = saveFileName;
            SaveFormat = saveFormat;
            InitialFileName = initialFileName;
        }

        [DataMember]
        public string SaveFileName { get; set; }

        [DataMember]
        public string InitialFileName { get; set; }

        [DataMember]
        public DocumentTypeFilterItem SaveFormat { get; set; }

        /// <summary>
        /// This is not a DataMember, so the handler is not carried across serialization with the
        /// rest of the command.
        /// </summary>
        public SaveTargetSelectedEventHandler SaveTargetSelectedHandler { get; set; }
    }
}
