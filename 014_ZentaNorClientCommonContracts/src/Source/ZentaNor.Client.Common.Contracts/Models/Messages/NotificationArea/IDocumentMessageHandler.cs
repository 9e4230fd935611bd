/*
 * Handles one type of document list message; TMessage must implement IDocumentListMessage.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea
{
    public interface IDocumentMessageHandler<TMessage> where TMessage : IDocumentListMessage
    {
        void Handle(TMessage message);
    }
}
