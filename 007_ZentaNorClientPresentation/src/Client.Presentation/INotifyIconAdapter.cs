/*
 * Wraps a Windows Forms NotifyIcon so callers can show document status, plain or error messages,
 * and attachment save status from the tray.
 */
using System.Windows.Forms;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Presentation
{
    public interface INotifyIconAdapter
    {
        NotifyIcon NotifyIcon { get; }
        void ShowDocumentStatus(NotifyStatusModel status);
        void ShowNotification(string notification);
        void ShowErrorNotification(string notification);
        void ShowDocumentAttachmentStatus(string attachmentName, SaveStatus saveStatus);
    }
}
