/*
 * Connects the utilities' COM-facing methods and events to the client's event stream. Calls such
 * as ShowOpenDialog, ShowSaveDialog and OpenDocument each push one message onto the stream for a
 * subscriber to act on. In the other direction, the constructor subscribes to document saving,
 * saved and opened messages and to save-dialog results, and re-raises each one as the matching
 * event. Every handler call runs through exceptionLogger.Process.
 */
using System;
using System.Reactive.Linq;

using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common.Helpers;

namespace ZentaNor.Client.Common.Infrastructure
{
    /// <summary>
    /// The add-in's side of the utilities that an outside caller reaches through COM: the dialogs are asked for on the
    /// event stream, and the add-in's document events come back from it as the utilities' events.
    /// </summary>
    public class RenviDexAddInUtilitiesImpl : IRenviDexAddInUtilitiesImpl
    {
        private readonly IEventStream eventStream;

        public RenviDexAddInUtilitiesImpl(IEventStream eventStream, IExceptionLogger exceptionLogger, IEchoingServiceAdapter echoingServiceAdapter, IFileInfoHelper fileInfoHelper)
        {
            this.eventStream = eventStream;
            // The events are read when a message arrives, so handlers added after construction
            // still receive it. With no handler attached, the message is dropped; a message
            // without DocumentEchoInfo raises the event with null info.
            eventStream.Of<DocumentSavingMessage>().Subscribe(message => exceptionLogger.Process(() => NdBeforeSaveEvent?.Invoke(this, message.DocumentEchoInfo?.FromEchoInfo())));
            eventStream.Of<DocumentSavedMessage>().Subscribe(message => exceptionLogger.Process(() => NdAfterSaveEvent?.Invoke(this, message.DocumentEchoInfo?.FromEchoInfo())));
            // A document that has finished opening raises the ready event with its local file name
            // and its info, taken from the same echo.
            eventStream.Of<DocumentOpenedMessage>().Subscribe(message => exceptionLogger.Process(() => NdDocumentReadyEvent?.Invoke(this, new DocumentReadyEventArg
            {
                FilePath = message.DocumentEchoInfo?.LocalFileName,
                DocumentInfo = message.DocumentEchoInfo?.FromEchoInfo()
            })));
            // Save-dialog results are already event arguments, so they are passed on unchanged.
            eventStream.Of<SaveDialogResultEventArgs>().Subscribe(args => exceptionLogger.Process(() => NdSaveDialogResultEvent?.Invoke(this, args)));
        }

        public event NdAfterSaveEventHandler NdAfterSaveEvent;

        public event NdBeforeSaveEventHandler NdBeforeSaveEvent;

        public event NdSaveDialogResultEventHandler NdSaveDialogResultEvent;

        public event NdDocumentReadyEventHandler NdDocumentReadyEvent;

        public event NdEditProfileResultEventHandler NdEditProfileResultEvent;

        public event NdEditProfileEventHandler NdEditProfileEvent;

        public void ShowOpenDialog(bool showBrowseLocal = true)
        {
            eventStream.Push(new OpenDocumentMessage(showBrowseLocal));
        }

        /// <summary>
        /// Each argument is copied onto the message as is, and nulls stay null.
        /// </summary>
        public void ShowSaveDialog(string cabinet = null, NdProfileAttributesCollection attributes = null, string fileName = null, string containerId = null, string containerExtension = null, string path = null, bool forceShowSaveAsDialog = false, string documentId = null, bool isOfficialVersion = true, bool showBrowseLocal = true)
        {
            eventStream.Push(new SaveDocumentMessage
            {
                Cabinet = cabinet,
                Attributes = attributes,
                FileName = fileName,
                ContainerId = containerId,
                ContainerExtension = containerExtension,
                Path = path,
                ForceShowSaveAsDialog = forceShowSaveAsDialog,
                DocumentId = documentId,
                IsOfficialVersion = isOfficialVersion,
                ShowBrowseLocal = showBrowseLocal
            });
        }

        public void OpenDocument(string docId, string docVersion = null)
        {
            eventStream.Push(new OpenDocumentSilentMessage
            {
                DocumentId = docId,
                DocumentVersion = int.TryParse(docVersion, out var version) ? version : (int?)null
            });
        }
    }
}
