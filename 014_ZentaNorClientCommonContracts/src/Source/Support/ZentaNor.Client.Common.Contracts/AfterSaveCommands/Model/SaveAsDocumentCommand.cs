/*
 * Save-as command whose format comes through the constructor. The target name, initial name and
 * bookmark type are set afterward. All four are data members, but the inherited
 * SaveTargetSelectedHandler is not.
 */
using System.Runtime.Serialization;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model
{
    /// <summary>
    /// Used when Office applications are needed to Save As some opened document
    /// </summary>
    [DataContract]
    public class SaveAsDocumentCommand: BaseSaveDocumentCommand
    {
        public SaveAsDocumentCommand(DocumentTypeFilterItem saveFormat)
        {
            SaveFormat = saveFormat;
        }

        [DataMember]
        public string SaveFileName { get; set; }

        [DataMember]
        public string InitialFileName { get; set; }

        [DataMember]
        public DocumentTypeFilterItem SaveFormat { get; set; }

        /// <summary>
        /// Nullable, so null leaves the bookmark type unset.
        /// </summary>
        [DataMember]
        public BookmarksType? BookmarksType { get; set; }
    }
}
