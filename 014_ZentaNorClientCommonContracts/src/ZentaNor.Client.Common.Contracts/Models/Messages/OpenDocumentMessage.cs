/*
 * Message with one browse-local flag, set by the constructor and not changeable afterwards by
 * outside code.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    public class OpenDocumentMessage
    {
        public OpenDocumentMessage(bool showBrowseLocal)
        {
            ShowBrowseLocal = showBrowseLocal;
        }
        public bool ShowBrowseLocal { get; private set; }
    }
}
