/*
 * Holds one warning about an already-opened document and offers two user actions as commands. Open
 * asks the echoing service adapter to launch the opened document with the already-opened warning
 * suppressed. CheckIn pushes a forced check-in request onto the event stream and writes a journal
 * record. Both then push a WarningProcessedMessage carrying the envelope id, user and version,
 * which a listener can use to drop this warning. IsProcessing is true while an action runs and is
 * reset in a finally block even if the action throws.
 */
using System.IO;
using System.Reactive;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea;
using ZentaNor.Client.Common.Contracts.Models.Messages.OpenedDocuments;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Extensions;
using ReactiveUI;
using IEventStream = ZentaNor.Client.Common.Contracts.netfx.System.Reactive.IEventStream;

namespace ZentaNor.Client.Presentation.ViewModels.OpenedDocuments
{
    public class OpenDocumentWarningViewModel: ViewModelReactiveObject
    {
        private readonly IEventStream eventStream;
        private readonly IEchoingServiceAdapter echoingServiceAdapter;
        public string UserId { get; set; }
        public string EnvelopId { get; set; }
        public string DocumentIdentifier { get; set; }
        public int Version { get; set; }
        public string VersionLabel { get; set; }
        public string Extension
        {
            get
            {
                // An empty or null path yields an empty extension instead of calling the helper on
                // it.
                if(string.IsNullOrEmpty(DocumentPath))
                {
                    return string.Empty;
                }

                return DocumentPath.GetFileExtensionWithoutDot();
            }
        }
        public string DocumentName
        {
            get
            {
                if (string.IsNullOrEmpty(DocumentPath))
                {
                    return string.Empty;
                }

                // Path.GetFileName keeps only the last path segment, e.g. "C:\docs\report.docx"
                // gives "report.docx".
                return Path.GetFileName(DocumentPath);
            }
        }
        public string DocumentPath { get; set; }
        public IReactiveCommand<object> Open { get; set; }
        public IReactiveCommand<object> CheckIn { get; set; }

        public OpenDocumentWarningViewModel(IEventStream eventStream,
            IEchoingServiceAdapter echoingServiceAdapter)
        {
            this.eventStream = eventStream;
            this.echoingServiceAdapter = echoingServiceAdapter;
            InitializeCommands();
        }

        private void InitializeCommands()
        {
            // Commands have no can-execute condition; each handler runs after every execution, and
            // DisposeWith ties the command's disposal to this view model.
            Open = ReactiveCommand.Create()
                .OnExecuteCompleted(_ => OnOpen())
                .DisposeWith(this);
            
            CheckIn = ReactiveCommand.Create()
                .OnExecuteCompleted(_ => OnCheckIn())
                .DisposeWith(this);
        }

        private void OnOpen()
        {            
            try
            {
                IsProcessing = true;
                // The call is synchronous; if it throws, the WarningProcessedMessage below is not
                // pushed.
                echoingServiceAdapter.OpenDocument(new ObtainDocumentWorkerRequest
                {
                    Id = EnvelopId,
                    Version = Version,
                    Extension = Extension,
                    Mode = ObtainDocumentMode.LaunchOpenedDocument,
                    ObtainProcessInitializedPlace = ObtainProcessInitializedPlace.OpenDocumentNotification,
                    IsPrintRequest = false,
                    SuppressAlreadyOpenedWarning = true
                });

                eventStream.Push(new WarningProcessedMessage
                {
                    DocumentId = EnvelopId,
                    UserId = UserId,
                    Version = Version
                });
            }
            finally
            {
                IsProcessing = false;
            }
        }

        private void OnCheckIn()
        {
            try
            {
                IsProcessing = true;

                // ForceCheckIn is set and FilePath comes from DocumentPath; the version and its
                // label go in through the constructor.
                eventStream.Push(new DocumentCheckInNotificationMessage(EnvelopId, Version, VersionLabel)
                {
                    ForceCheckIn = true,
                    FilePath = DocumentPath
                });

                eventStream.Push(
                    new WarningProcessedMessage
                    {
                        DocumentId = EnvelopId, 
                        UserId = UserId , 
                        Version = Version
                    });
            
                // Reached only after both pushes return, so a failed push leaves no journal entry.
                JournalHelper.AddRecord("Force check-in started", UserId, EnvelopId, Version);
            }
            finally
            {
                IsProcessing = false;
            }
        }

        private bool isProcessing;
        public bool IsProcessing
        {
            get => isProcessing;
            set => this.RaiseAndSetIfChanged(ref isProcessing, value);
        }
    }
}
