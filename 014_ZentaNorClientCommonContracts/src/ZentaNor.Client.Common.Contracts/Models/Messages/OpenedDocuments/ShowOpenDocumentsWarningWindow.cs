/*
 * Empty message type; it carries no data beyond its type.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages.OpenedDocuments
{
    public class ShowOpenDocumentsWarningWindow
    {
        public ShowOpenDocumentsWarningWindow()
        {
        }
    }
}
