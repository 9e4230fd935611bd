/*
 * Keeps the list of open-document warnings shown in a resizable dialog and drives the dialog from
 * that list. Warning messages add an entry; closed, processed and accessed messages remove one,
 * and all four first pass CheckMessage, which drops stale or repeated messages per document,
 * version and user. Logout empties the list unfiltered. Each addition pushes a status message and
 * a show-window request. Removing the last entry pushes a no-warnings status, hides the window and
 * saves its visual parameters. Closing the dialog only hides it; the warnings remain.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea;
using ZentaNor.Client.Common.Contracts.Models.Messages.OpenedDocuments;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.IoC.Interfaces;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.OpenedDocuments
{
    public class OpenDocumentsWarningDialogViewModel: DialogReactiveObject
    {
        private readonly IEventStream eventStream;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IInjectionContainer simInjectionContainer;
        private readonly Dictionary<string, UpdateDescription> updateDescriptions;

        public ReactiveList<OpenDocumentWarningViewModel> Warnings { get; set; }
        private Visibility windowVisibility;

        public Visibility WindowVisibility
        {
            get => windowVisibility;
            set => this.RaiseAndSetIfChanged(ref windowVisibility, value);
        }

        public ResizableDialogViewModel ResizableDialogViewModel { get; private set; }

        public OpenDocumentsWarningDialogViewModel(IEventStream eventStream, IExceptionLogger exceptionLogger, IInjectionContainer simInjectionContainer, ResizableDialogViewModel resizableDialogViewModel)
        {
            this.eventStream = eventStream;
            this.exceptionLogger = exceptionLogger;
            this.simInjectionContainer = simInjectionContainer;

            ResizableDialogViewModel = resizableDialogViewModel;
            // The concrete type of this dialog is passed so its saved visual parameters are kept
            // under that type.
            ResizableDialogViewModel.Initialize(GetType());

            updateDescriptions = new Dictionary<string, UpdateDescription>();
            
            Warnings = new ReactiveList<OpenDocumentWarningViewModel> ();

            InitializeCommands();

            // Runs after Warnings is created, because the subscriptions attach to its ItemsAdded
            // and ItemsRemoved streams.
            Initializesubscriptions();
        }
        


        private void InitializeCommands()
        {
            // With the immediate scheduler the completion handler runs during Execute, so the
            // Cancel flag is set while the closing event is still being handled.
            DialogClosingCommand = ReactiveCommand.Create(null, ImmediateScheduler.Instance)
                .OnExecuteCompleted(OnDialogClosing)
                .DisposeWith(this);
        }

        private void Initializesubscriptions()
        {
            Warnings.ItemsAdded
                .SubscribeUISafe(OnItemsAdded, exceptionLogger)
                .DisposeWith(this);

            Warnings.ItemsRemoved
                .SubscribeUISafe(OnItemsDeleted, exceptionLogger)
                .DisposeWith(this);

            eventStream.Of<LogoutMessage>()
                .SubscribeUISafe(OnLogout, exceptionLogger)
                .DisposeWith(this);

            eventStream.Of<DocumentClosedMessage>()
                .Where(message => CheckMessage(message.DocumentId, message.Version, message.UserId, message.UtcTicks))
                .SubscribeUISafe(message => RemoveWarning(message.DocumentId, message.Version), exceptionLogger)
                .DisposeWith(this);

            eventStream.Of<OpenedStatusWarningMessage>()
                .Where(message => CheckMessage(message.EnvelopId, message.Version, message.UserId, message.UtcTicks, message.TriggerSource))
                .SubscribeUISafe(OnDocumentWarning, exceptionLogger)
                .DisposeWith(this);

            eventStream.Of<WarningProcessedMessage>()
                .Where(message => CheckMessage(message.DocumentId, message.Version, message.UserId, message.UtcTicks, message.TriggerSource))
                .SubscribeUISafe(message => RemoveWarning(message.DocumentId, message.Version), exceptionLogger)
                .DisposeWith(this);

            eventStream.Of<DocumentAccessedMessage>()
                .Where(message => CheckMessage(message.DocumentId, message.Version, message.UserId, message.UtcTicks))
                .SubscribeUISafe(message => RemoveWarning(message.DocumentId, message.Version), exceptionLogger)
                .DisposeWith(this);
        }

        /// <summary>
        /// Filters messages per document, version and user key. The first message for a key is
        /// accepted and recorded. A later one passes only if its ticks are strictly newer than the
        /// highest seen and, when it has a trigger source, that source differs from the last one
        /// recorded. The record keeps the highest ticks and takes this message's source, even null
        /// or rejected. Example: record 100/"A"; message 150/"A" is rejected, record 150/"A";
        /// message 150/"B" is rejected as not newer, record 150/"B". Entries are shared by all four
        /// message types and never removed.
        /// </summary>
        private bool CheckMessage(string documentId, int version, string userId, long utcTicks, string triggerSource = null)
        {
            var key = $"documentId:{documentId};version:{version};userId:{userId};";

            if (updateDescriptions.ContainsKey(key))
            {
                var updateDescription = updateDescriptions[key];

                var result = updateDescription.UtcTicks < utcTicks && (string.IsNullOrEmpty(triggerSource) || !string.Equals(triggerSource, updateDescription.TriggerSource));

                updateDescription.UtcTicks = Math.Max(updateDescription.UtcTicks, utcTicks);
                updateDescription.TriggerSource = triggerSource;

                return result;
            }

            updateDescriptions.Add(key, new UpdateDescription()
            {
                UtcTicks = utcTicks,
                TriggerSource = triggerSource
            });

            return true;
        }



        /// <summary>
        /// Count is read once because each RemoveAt shrinks the list; removing one by one raises
        /// ItemsRemoved per item, so the last removal runs the hide-and-save path in
        /// OnItemsDeleted.
        /// </summary>
        private void OnLogout(LogoutMessage logoutMessage)
        {
            var count = Warnings.Count;

            for (var i = 0; i < count; ++i)
            {
                Warnings.RemoveAt(0);
            }
        }

        private void OnDocumentWarning(OpenedStatusWarningMessage message)
        {
            if (message is null)
            {
                return;
            }

            // Matches on envelope id and version only, not user; if an entry already exists,
            // nothing is added or journalled.
            var openDocumentWarningViewModel = Warnings.FirstOrDefault(warning => warning.EnvelopId.Equals(message.EnvelopId)
                                                                                  && warning.Version == message.Version);

            if (openDocumentWarningViewModel is null)
            {
                // DisposeWith(this) ties the new item's disposal to this dialog.
                var documentOpenMessage = simInjectionContainer.Resolve<OpenDocumentWarningViewModel>()
                    .DisposeWith(this);

                documentOpenMessage.UserId = message.UserId;
                documentOpenMessage.EnvelopId = message.EnvelopId;
                documentOpenMessage.Version = message.Version;
                documentOpenMessage.VersionLabel = message.VersionLabel;
                documentOpenMessage.DocumentPath = message.FilePath;
                documentOpenMessage.DocumentIdentifier = message.DocumentIdentifier;
            
                // Adding raises ItemsAdded, which makes OnItemsAdded push the status and
                // show-window messages.
                Warnings.Add(documentOpenMessage);

                JournalHelper.AddRecord("Checked-out document detected", message.UserId, message.EnvelopId, message.Version);
            }
        }

        private void RemoveWarning(string documentId, int version)
        {
            var openDocumentWarningViewModel = Warnings.FirstOrDefault(warning => warning.EnvelopId.Equals(documentId)
                                                                                  && warning.Version == version);

            if (openDocumentWarningViewModel != null)
            {
                // Removal raises ItemsRemoved, handled by OnItemsDeleted; an unknown id and
                // version leaves the list untouched.
                Warnings.Remove(openDocumentWarningViewModel);
            }
        }

        private void OnItemsDeleted(OpenDocumentWarningViewModel openDocumentWarningViewModel)
        {
            // Acts only once the list is empty; removing one of several warnings leaves the window
            // as it is.
            if (!Warnings.Any())
            {
                eventStream.Push(new OpenDocumentsWarningStatusMessage { IsAnyWarning = false });

                WindowVisibility = Visibility.Hidden;
                ResizableDialogViewModel.SaveDialogVisualParametersCommand.Execute ( null );
                
            }
        }

        private void OnItemsAdded(OpenDocumentWarningViewModel openDocumentWarningViewModel)
        {
            // Pushed for every added item, even when the window is already showing.
            eventStream.Push(new OpenDocumentsWarningStatusMessage{IsAnyWarning = true});
            eventStream.Push(new ShowOpenDocumentsWarningWindow());
        }

        /// <summary>
        /// The argument is expected to be CancelEventArgs; cancelling the close keeps the window
        /// alive so it can be shown again, and the current warnings stay in the list.
        /// </summary>
        private void OnDialogClosing(object args)
        {
            ((CancelEventArgs)args).Cancel = true;
            
            WindowVisibility = Visibility.Hidden;
            ResizableDialogViewModel.SaveDialogVisualParametersCommand.Execute (null);
        }

        public IReactiveCommand<object> DialogClosingCommand { get; set; }

        /// <summary>
        /// Per-key record for CheckMessage: the highest ticks seen and the trigger source of the
        /// latest message.
        /// </summary>
        private class UpdateDescription
        {
            public long UtcTicks { get; set; }

            public string TriggerSource { get; set; }
        }
    }
}
