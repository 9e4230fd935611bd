/*
 * Versions and attachments selected in the insert-attachment dialog, together with the dialog's
 * result.
 */
using System.Collections.Generic;

namespace ZentaNor.Client.Common.Models
{
    public class InsertAttachmentModel
    {
        public List<StorageItemVersionInfo> SelectedVersions { get; set; }
        public List<StorageItemAttacmentInfo> SelectedAttachments { get; set; }
        public InsertAttachmentDialogResult Result { get; set; }
    }
}
