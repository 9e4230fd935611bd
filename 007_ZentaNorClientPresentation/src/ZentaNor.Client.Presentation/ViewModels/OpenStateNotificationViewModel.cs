/*
 * Tracks whether one document version, given by envelope id and version number, is open and
 * whether it is read-only. ProcessMessage updates both flags from opened or closed notifications,
 * and bindings follow them through ReactiveObject change notifications.
 */
using ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// Whether a document version is open in its application, and whether for viewing only.
    /// </summary>
    public class OpenStateNotificationViewModel : ReactiveObject
    {
        private bool isOpened;
        private bool isReadOnly;

        public OpenStateNotificationViewModel(string envelopeId, int versionNumber)
        {
            EnvelopeId = envelopeId;
            VersionNumber = versionNumber;
        }

        public string EnvelopeId { get; }

        public int VersionNumber { get; }

        public bool IsOpened
        {
            get => isOpened;
            set => this.RaiseAndSetIfChanged(ref isOpened, value);
        }

        public bool IsReadOnly
        {
            get => isReadOnly;
            set => this.RaiseAndSetIfChanged(ref isReadOnly, value);
        }

        public void ProcessMessage(IVersionOpenStateMessage message)
        {
            // Any other message that implements the interface leaves both flags unchanged.
            if (message is VersionOpenedNotificationMessage openedMessage)
            {
                // IsReadOnly is set first, so observers reacting to IsOpened becoming true already
                // read the new read-only state.
                IsReadOnly = openedMessage.IsReadOnly;
                IsOpened = true;
            }
            else if (message is VersionClosedNotificationMessage)
            {
                // A close resets both flags, so a later open starts again from not read-only.
                IsOpened = false;
                IsReadOnly = false;
            }
        }
    }
}
