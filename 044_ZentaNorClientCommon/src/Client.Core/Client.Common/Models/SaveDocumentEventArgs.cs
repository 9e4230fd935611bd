/*
 * Event arguments carrying an IDocument, with a save variant that adds settable flags for Save As,
 * the default dialog and unsaved changes.
 */
using System;

namespace ZentaNor.Client.Common.Models
{
    public class DocumentEventArgs : EventArgs
    {
        public Interfaces.IDocument Document { get; set; }
    }

    public class SaveDocumentEventArgs : DocumentEventArgs
    {
        public bool IsSaveAs { get; set; }

        public bool CancelDefaultDialog { get; set; }

        public bool KeepUnsavedChanges { get; set; }
    }
}
