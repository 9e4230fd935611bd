/*
 * Plain model without data contract attributes. It groups the selected item versions, the selected
 * attachments and a DialogResult.
 */
using System.Collections.Generic;

namespace ZentaNor.Client.Common.Models
{
    public class OpenDialogModel
    {
        public List<StorageItemVersionInfo> SelectedItems { get; set; }

        public List<StorageItemAttacmentInfo> SelectedAttachmentItems { get; set; }

        public DialogResult Result { get; set; }
    }
}
