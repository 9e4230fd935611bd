/*
 * Passes any IVersionNotificationMessage to the version view model that the data source resolves
 * from the envelope id, version number and version label.
 */
using ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea;

namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter.MessageHandling
{
    public class VersionNotificationMessageBaseHandler: IDocumentMessageHandler<IVersionNotificationMessage>
    {
        private readonly IRecentDocumentsDataSource recentDocumentsDataSource;

        public VersionNotificationMessageBaseHandler(IRecentDocumentsDataSource recentDocumentsDataSource)
        {
            this.recentDocumentsDataSource = recentDocumentsDataSource;
        }

        public void Handle(IVersionNotificationMessage message)
        {
            // Unlike the entry searches in sibling handlers, this lookup includes the version
            // label. A null result drops the message.
            var documentVersionNotificationViewModel = this.recentDocumentsDataSource.GetVersionViewModel(message.EnvelopeId, message.VersionNumber, message.VersionLabel);
            documentVersionNotificationViewModel?.ProcessMessage(message);
        }
    }
}
