/*
 * A store of recent-document view models kept in thread-safe bags. It offers lookups by envelope
 * id and version, and Clear resets it.
 */
using System.Collections.Concurrent;

namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter
{
    public interface IRecentDocumentsDataSource
    {
        /// <summary>
        /// ConcurrentBag allows concurrent adds, but it keeps no order and cannot remove a chosen
        /// item.
        /// </summary>
        ConcurrentBag<DocumentNotificationViewModel> Documents { get; }

        ConcurrentBag<OpenStateNotificationViewModel> OpenStates { get; }

        DocumentVersionNotificationsList Entries { get; }

        DocumentNotificationViewModel GetDocumentViewModel(string envelopeId);

        OpenStateNotificationViewModel GetOpenStateViewModel(string envelopeId, int versionNumber);

        DocumentVersionNotificationViewModel GetVersionViewModel(string envelopeId, int versionNumber, string versionLabel);

        void Clear();
    }
}
