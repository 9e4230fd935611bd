/*
 * Handles a server-side deletion. It optionally shows an error, then removes either one version or
 * the whole document through the status adapter, passing the current user's id.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea;
using ZentaNor.Client.Presentation.Properties;

namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter.MessageHandling
{
    public class DocumentOrVersionDeletedOnServerMessageHandler : IDocumentMessageHandler<DocumentOrVersionDeletedOnServerMessage>
    {
        private readonly IDocumentStatusesAdapter documentStatusesAdapter;
        private readonly IUserAdapter userAdapter;
        private readonly IMessageProvider messageProvider;

        public DocumentOrVersionDeletedOnServerMessageHandler(IDocumentStatusesAdapter documentStatusesAdapter, IUserAdapter userAdapter, IMessageProvider messageProvider)
        {
            this.documentStatusesAdapter = documentStatusesAdapter;
            this.userAdapter = userAdapter;
            this.messageProvider = messageProvider;
        }

        public void Handle(DocumentOrVersionDeletedOnServerMessage message)
        {
            if (message.ShowErrorMessage)
            {
                // The error appears first and only when ShowErrorMessage is set. The deletion
                // below runs either way.
                this.messageProvider.ShowError(Resources.DocumentDeletedOnServerMessage, false, true);
            }

            // A version number selects a single version; for example, VersionNumber 4 deletes only
            // version 4, while null deletes the whole document.
            if (message.VersionNumber.HasValue)
            {
                // The user id is read through .Result, so Handle waits for it before the adapter
                // call is made.
                this.documentStatusesAdapter.DeleteDocumentVersion(message.DocumentId, message.VersionNumber.Value, this.userAdapter.GetCurrentUserId().Result);
            }
            else
            {
                this.documentStatusesAdapter.DeleteDocument(message.DocumentId, this.userAdapter.GetCurrentUserId().Result);
            }
        }
    }
}
