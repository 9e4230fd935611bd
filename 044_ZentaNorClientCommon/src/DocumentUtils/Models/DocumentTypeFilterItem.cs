/*
 * Serializable entry in a list of save-as types, holding a title, numeric save type, extension and
 * export flag, plus a static check for export extensions.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Models
{
    [DataContract]
    public class DocumentTypeFilterItem
    {
        public DocumentTypeFilterItem()
        {
            IsExport = false;
        }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public int SaveAsType { get; set; }

        [DataMember]
        public string Extension { get; set; }

        /// <summary>
        /// Is filter item corresponds to export document
        /// </summary>
        [DataMember]
        public bool IsExport { get; set; }

        // list of extensions, representing "export" types
        private static readonly string[] exportExtensions = { "pdf", "xps" };

        public static bool IsExportExtension(string extension)
        {
            // Matches "pdf" or "xps" regardless of case and without a leading dot, so ".pdf" or a
            // null extension returns false.
            return exportExtensions.Any(e => e.Equals(extension, StringComparison.OrdinalIgnoreCase));
        }
    }
}
