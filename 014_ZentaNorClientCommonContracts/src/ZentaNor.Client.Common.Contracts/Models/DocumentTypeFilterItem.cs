/*
 * Data contract for one document-type entry: a title, a file extension, a save-as format code, and
 * flags for export and for saving non-printing information.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models
{
    [DataContract]
    public class DocumentTypeFilterItem
    {
        public DocumentTypeFilterItem()
        {
            IsExport = false;
        }

        [DataMemberAttribute]
        public string Title { get; set; }

        /// <summary>
        /// When set document will be saved in different format
        /// </summary>
        [DataMemberAttribute]
        public int SaveAsType { get; set; }

        [DataMemberAttribute]
        public string Extension { get; set; }

        [DataMemberAttribute]
        public bool IsExport { get; set; }

        [DataMemberAttribute]
        public bool AllowNonPrintingInformationSaving { get; set; }
    }
}
