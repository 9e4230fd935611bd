/*
 * Holds the import mode, the id of an import session being edited (if any), and whether emptied
 * folders are deleted.
 */
using System;
using ZentaNor.Client.Common.Contracts.Enums;

namespace ZentaNor.Client.Common.Contracts.Models
{
	public class DocumentImportVisualParameters
    {
		public DocumentImportMode DocumentImportMode { get; set; }

        public Guid? EditingDocumentImportSessionId { get; set; }

        public bool DeleteEmptiedFolders { get; set; }
    }
}
