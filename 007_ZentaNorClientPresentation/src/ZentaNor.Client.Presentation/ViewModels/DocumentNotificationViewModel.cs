/*
 * Holds a document's name and identifier, which the version entries bind to through the shared
 * instance. ProcessMessage updates them from incoming notification messages.
 */
using ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// The document that the activity center's version entries share: its name and identifier as the echoing tells them.
    /// </summary>
    public class DocumentNotificationViewModel : ReactiveObject
    {
        private string name;
        private string identifier;

        public DocumentNotificationViewModel(string envelopeId)
        {
            EnvelopeId = envelopeId;
        }

        public string EnvelopeId { get; }

        public string Name
        {
            get => name;
            set => this.RaiseAndSetIfChanged(ref name, value);
        }

        public string Identifier
        {
            get => identifier;
            set => this.RaiseAndSetIfChanged(ref identifier, value);
        }

        public void ProcessMessage(DocumentNotificationMessageBase message)
        {
            // Only info messages carry a name and identifier; every other message type is ignored
            // and leaves the current values unchanged.
            if (message is DocumentInfoNotificationMessage infoMessage)
            {
                Name = infoMessage.Name;
                Identifier = infoMessage.Identifier;
            }
        }
    }
}
