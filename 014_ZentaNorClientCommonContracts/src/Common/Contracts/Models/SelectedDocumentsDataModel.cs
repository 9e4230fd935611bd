/*
 * Holds what a user picked in a selection dialog: chosen versions, attachments and containers,
 * whether specific versions were chosen, and the Windows Forms dialog result.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace ZentaNor.Client.Common.Contracts.Models
{
  public class SelectedDocumentsDataModel
  {
    public List<StorageItemVersionInfo> SelectedItems { get; set; }
    public List<StorageItemAttacmentInfo> SelectedAttachmentItems { get; set; }
    public List<StorageItemInfo> SelectedContainers { get; set; }
    public bool AreSpecificVersionSelected { get; set; }
    public DialogResult Result { get; set; }
  }
}
