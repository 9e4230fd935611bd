/*
 * Hands out shared view models for the activity center's recent documents, creating each on first
 * request and returning the same instance afterwards. GetVersionViewModel is the main entry: a new
 * version entry is wired to the document and open state view models for the same envelope, so
 * every version of one document shares one document view model. All lookups and Clear take the
 * same lock, so concurrent messages cannot create two view models for one key.
 */
using System.Collections.Concurrent;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;

namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter
{
    /// <summary>
    /// The recent documents of the activity center: one view model per document, per open state and per version, made on
    /// the first message about them; the version entries are kept to the number of documents the settings show.
    /// </summary>
    public class RecentDocumentsDataSource : IRecentDocumentsDataSource
    {
        private readonly ViewModelFactory viewModelFactory;
        private readonly IEventStream eventStream;
        private readonly IExceptionLogger exceptionLogger;
        /// <summary>
        /// Guards every find-or-create step; without it two threads could both miss in a lookup and
        /// each add a view model for the same key.
        /// </summary>
        private readonly object syncRoot = new object();

        public RecentDocumentsDataSource(
            ViewModelFactory viewModelFactory,
            INotificationsSettingsAdapter notificationsSettingsAdapter,
            IEventStream eventStream,
            IExceptionLogger exceptionLogger)
        {
            this.viewModelFactory = viewModelFactory;
            this.eventStream = eventStream;
            this.exceptionLogger = exceptionLogger;
            Entries = new DocumentVersionNotificationsList(notificationsSettingsAdapter.GetNotificationDocumentsNumber(), exceptionLogger)
            {
                ChangeTrackingEnabled = true
            };
        }

        /// <summary>
        /// Keyed by envelope id only; the private setter lets Clear swap in a fresh bag.
        /// </summary>
        public ConcurrentBag<DocumentNotificationViewModel> Documents { get; private set; } = new ConcurrentBag<DocumentNotificationViewModel>();

        public ConcurrentBag<OpenStateNotificationViewModel> OpenStates { get; private set; } = new ConcurrentBag<OpenStateNotificationViewModel>();

        public DocumentVersionNotificationsList Entries { get; }

        public DocumentNotificationViewModel GetDocumentViewModel(string envelopeId)
        {
            lock (syncRoot)
            {
                // A linear search; a null envelope id matches an existing entry with a null id, so
                // it is shared like any other key.
                var document = Documents.FirstOrDefault(d => d.EnvelopeId == envelopeId);
                if (document == null)
                {
                    document = new DocumentNotificationViewModel(envelopeId);
                    Documents.Add(document);
                }

                return document;
            }
        }

        public OpenStateNotificationViewModel GetOpenStateViewModel(string envelopeId, int versionNumber)
        {
            lock (syncRoot)
            {
                // Keyed by envelope id and version number together, so versions 1 and 2 of one
                // envelope get separate open states.
                var openState = OpenStates.FirstOrDefault(o => o.EnvelopeId == envelopeId && o.VersionNumber == versionNumber);
                if (openState == null)
                {
                    openState = new OpenStateNotificationViewModel(envelopeId, versionNumber);
                    OpenStates.Add(openState);
                }

                return openState;
            }
        }

        public DocumentVersionNotificationViewModel GetVersionViewModel(string envelopeId, int versionNumber, string versionLabel)
        {
            lock (syncRoot)
            {
                // Searches OriginalCollection rather than the list itself, so the lookup covers
                // the entries the list holds, not only those it currently shows.
                var version = Entries.OriginalCollection.FirstOrDefault(e => e.EnvelopeId == envelopeId && e.VersionNumber == versionNumber);
                if (version == null)
                {
                    version = viewModelFactory.CreateDocumentVersionNotificationViewModel(envelopeId, versionNumber, versionLabel, eventStream, exceptionLogger);
                    // These calls take syncRoot again on the same thread; C# locks are re-entrant,
                    // so this does not deadlock, and the new version shares the instances other
                    // callers receive.
                    version.OpenState = GetOpenStateViewModel(envelopeId, versionNumber);
                    version.Document = GetDocumentViewModel(envelopeId);
                    Entries.Add(version);
                }

                return version;
            }
        }

        public void Clear()
        {
            lock (syncRoot)
            {
                Entries.Clear();
                // The bags are replaced rather than emptied; code that kept a reference to an old
                // bag still sees its old items.
                Documents = new ConcurrentBag<DocumentNotificationViewModel>();
                OpenStates = new ConcurrentBag<OpenStateNotificationViewModel>();
            }
        }
    }
}
