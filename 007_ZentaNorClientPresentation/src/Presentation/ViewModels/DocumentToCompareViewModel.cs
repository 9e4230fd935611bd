/*
 * Holds one side of a document comparison: the user picks either a stored document through
 * OpenDialogWindow or a local file through the local open dialog. The view model then exposes a
 * display name, extra info and a combined inline error. InitializeViewModel must run before either
 * select command, because both dialogs build their filters from the file-type lists it stores. A
 * local file that the echoing adapter recognizes is also described as a stored document, so
 * IsNdDocument and IsLocalDocument can both be true. After a download, HandleWasDownloaded and
 * CloseDocumentIfNeeded must alternate, so that each downloaded copy is closed through the adapter
 * before the next is recorded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.IoC.Interfaces;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class DocumentToCompareViewModel : ReactiveObject, IDocumentToCompareViewModel
    {
        /// <summary>
        /// Longest local path accepted for comparison; a longer path still gets a display name but
        /// sets ValidationError.
        /// </summary>
        private const int MaxFilePathForCompare = 255;
        private readonly IDialogFactory dialogFactory;
        private readonly IInjectionContainer container;
        private readonly IEchoingServiceAdapter adapter;
        private readonly IFileOpenLocalDocumentAdapter openLocalDocumentAdapter;
        private readonly IPlatformConnectionStateProvider platformConnectionStateProvider;
        private readonly IMessageProvider messageProvider;
        private readonly IEventStream eventStream;
        private string documentDisplayName;
        private bool isOriginalDocument;
        private StorageItemVersionInfo selectedDocumentInfo;
        private string ndDocumentAdditionalInfo;
        /// <summary>
        /// Called with the open dialog view model when that dialog is confirmed with a result other
        /// than Save or Import.
        /// </summary>
        private Action<OpenDialogViewModel> handlerDialogCloseResult;
        private string localFilePath;
        private string downloadError;
        /// <summary>
        /// True while a downloaded copy awaits closure; HandleWasDownloaded sets it and
        /// CloseDocumentIfNeeded clears it.
        /// </summary>
        private bool shouldBeClosed;
        private string downloadedNdDocumentFilePath;
        private string defaultLocalNavigationPath;
        private string validationError;
        private string inlineError;
        private bool isOfflineMode;
        /// <summary>
        /// Types accepted for comparison. extendedFileTypesForShowing are only added to the
        /// stored-document dialog filter, so picking a file of one of those types yields a
        /// validation error.
        /// </summary>
        private IEnumerable<string> supportedFileTypes;
        private IEnumerable<string> extendedFileTypesForShowing;

        public DocumentToCompareViewModel(IDialogFactory dialogFactory,
            IInjectionContainer container,
            IExceptionLogger logger,
            IEchoingServiceAdapter adapter,
            IFileOpenLocalDocumentAdapter openLocalDocumentAdapter,
            IOfflineModeManager offlineModeManager,
            IMessageProvider messageProvider,
            IEventStream eventStream,
            IPlatformConnectionStateProvider platformConnectionStateProvider)
        {
            this.dialogFactory = dialogFactory;
            this.container = container;
            this.adapter = adapter;
            this.openLocalDocumentAdapter = openLocalDocumentAdapter;
            this.platformConnectionStateProvider = platformConnectionStateProvider;
            this.messageProvider = messageProvider;
            this.eventStream = eventStream;
            shouldBeClosed = false;
            downloadedNdDocumentFilePath = string.Empty;
            IsOfflineMode = offlineModeManager.IsOfflineMode();

            // Keeps IsOfflineMode in step with later offline-mode changes; a null message sets it
            // to false.
            eventStream.Of<OfflineModeChangedMessage>()
                .Subscribe(message => { IsOfflineMode = message?.IsOfflineMode ?? false; });

            SelectNdDocumentCommand = ((ReactiveUI.ReactiveCommand<object>)ReactiveUI.ReactiveCommand.Create()).OnExecuteCompletedSafe(_ =>
                {
                    SelectNdDocument();
                },
                logger);
            SelectLocalDocumentCommand = ((ReactiveUI.ReactiveCommand<object>)ReactiveUI.ReactiveCommand.Create()).OnExecuteCompletedSafe(_ =>
                {
                    SelectLocalDocument();
                },
                logger);

            // Merges both errors into InlineError, with the validation error taking precedence.
            // Validation empty and download "X" gives "X"; validation "Y" gives "Y" whatever the
            // download error is.
            this.WhenAny(vm => vm.ValidationError, vm => vm.DownloadError, (validationError, downloadError) => string.IsNullOrEmpty(validationError.Value) ? downloadError.Value : validationError.Value)
                .SubscribeUISafe(error =>
                {
                    InlineError = error;
                },
                logger);
        }

        public bool IsOriginalDocument
        {
            get { return isOriginalDocument; }
            set { this.RaiseAndSetIfChanged(ref isOriginalDocument, value); }
        }

        public string DocumentDisplayName
        {
            get { return documentDisplayName; }
            private set { this.RaiseAndSetIfChanged(ref documentDisplayName, value); }
        }

        public string NdDocumentAdditionalInfo
        {
            get { return ndDocumentAdditionalInfo; }
            private set { this.RaiseAndSetIfChanged(ref ndDocumentAdditionalInfo, value); }
        }

        public IReactiveCommand<object> SelectNdDocumentCommand { get; private set; }

        public IReactiveCommand<object> SelectLocalDocumentCommand { get; private set; }

        public string DownloadError
        {
            get { return downloadError; }
            private set { this.RaiseAndSetIfChanged(ref downloadError, value); }
        }

        public string ValidationError
        {
            get { return validationError; }
            private set { this.RaiseAndSetIfChanged(ref validationError, value); }
        }

        public string InlineError
        {
            get { return inlineError; }
            private set { this.RaiseAndSetIfChanged(ref inlineError, value); }
        }

        public bool IsOfflineMode
        {
            get { return isOfflineMode; }
            private set { this.RaiseAndSetIfChanged(ref isOfflineMode, value); }
        }

        private void SelectNdDocument()
        {
            // While integration is disabled, a no-connection error is shown and no dialog opens.
            if (platformConnectionStateProvider.IsIntegrationDisabled())
            {
                messageProvider.ShowError(Common.Properties.Resources.NoInternetMessage);
                return;
            }
            var viewModel = container.Resolve<OpenDialogViewModel>();
            // The filter joins supported and extended types with commas. supportedFileTypes must
            // already be set by InitializeViewModel, or Concat throws on the null source.
            viewModel.Initialize(string.Join(",", supportedFileTypes.Concat(extendedFileTypesForShowing)),
                string.Empty,
                string.Empty,
                enableMultiSelect: false,
                shouldConfirmCheckedOutDocuments: true,
                shouldConfirmSelfCheckedOut: false,
                checkedOutConfirmationMessage: Properties.Resources.CheckedOutToAnotherUserDocumentConfirmationForComparison);
            var dialogResult = dialogFactory.ShowDialog<OpenDialogWindow>(viewModel);
            // Checked again because the connection can drop while the modal dialog is open; in
            // that case the dialog result is ignored.
            if (platformConnectionStateProvider.IsIntegrationDisabled())
            {
                return;
            }

            if (dialogResult.GetValueOrDefault())
            {
                if (viewModel.Model.Result == DialogResult.Save)
                {
                    // Multi-select is off, so the first selected item is the chosen one;
                    // localFilePath is cleared afterwards so IsLocalDocument turns false.
                    selectedDocumentInfo = viewModel.Model.SelectedItems.First();
                    UpdateDisplayNameForNdDocument();
                    localFilePath = string.Empty;
                }
                else if (viewModel.Model.Result == DialogResult.Import)
                {
                    // Import switches to the local file dialog.
                    SelectLocalDocument();
                }
                else
                {
                    // Any other confirmed result is handed to the caller's handler.
                    handlerDialogCloseResult.Invoke(viewModel);
                }
            }
        }

        private void UpdateDisplayNameForNdDocument()
        {
            ResetErrors();
            // The extension check ignores case; a failing extension sets ValidationError, but the
            // display name and info are still filled in.
            if (!supportedFileTypes.Contains(selectedDocumentInfo.Extension, StringComparer.OrdinalIgnoreCase))
            {
                ValidationError = Properties.Resources.CompareDocumentsInvalidExtensionError;
            }
            DocumentDisplayName = selectedDocumentInfo.Name + "." + selectedDocumentInfo.Extension;
            // For example, Identifier "ABC" and VersionLabel "3" give "ABC v.3".
            NdDocumentAdditionalInfo = selectedDocumentInfo.StorageItem.Identifier + " v." + selectedDocumentInfo.VersionLabel;
        }

        private void UpdateDisplayNameForLocalDocument()
        {
            ResetErrors();
            if (localFilePath.Length > MaxFilePathForCompare)
            {
                ValidationError = Properties.Resources.ComparisonDocumentPathTooLong;
            }

            // For example, C:\Docs\a.docx gives file name a.docx and folder C:\Docs\, which is
            // trimmed of its last separator to C:\Docs. The display text is then a.docx (C:\Docs).
            var fileName = Path.GetFileName(localFilePath);
            var folderPath = localFilePath.Replace(fileName, string.Empty);
            folderPath = folderPath.Remove(folderPath.Length - 1);
            DocumentDisplayName = fileName + " (" + folderPath + ")";
            NdDocumentAdditionalInfo = string.Empty;
        }

        private void SelectLocalDocument()
        {
            var selectedPath = OpenLocalDialog();
            // A null or empty selection leaves the current document unchanged.
            if (string.IsNullOrEmpty(selectedPath))
            {
                return;
            }
            localFilePath = selectedPath;
            SetUpDocumentInfoByLocalPath();
        }

        private void SetUpDocumentInfoByLocalPath()
        {
            // Asks the echoing adapter whether this local path belongs to a known stored document
            // version.
            var echoInfo = adapter.ReadByLocalFileName(localFilePath);
            if (echoInfo != null)
            {
                // Builds version info from the echo record so the file is described like a stored
                // document; localFilePath stays set.
                selectedDocumentInfo = new StorageItemVersionInfo(new StorageItemInfo
                {
                    Id = echoInfo.NdDocumentEchoInfo.Id,
                    Identifier = echoInfo.NdDocumentEchoInfo.Identifier,
                    Version = echoInfo.Version,
                    VersionLabel = echoInfo.VersionLabel,
                    ItemType = StorageItemType.Document,
                    Name = Path.GetFileNameWithoutExtension(echoInfo.NdDocumentEchoInfo.FileName),
                    Extension = FileNameNormalization.GetFileExtensionWithoutDot(echoInfo.NdDocumentEchoInfo.FileName)
                });
                UpdateDisplayNameForNdDocument();
            }
            else
            {
                // For an unrecognized file, clearing the version info makes IsNdDocument false.
                selectedDocumentInfo = null;
                UpdateDisplayNameForLocalDocument();
            }
        }

        private string OpenLocalDialog()
        {
            return openLocalDocumentAdapter.OpenLocalOpenDialog(string.Join(",", supportedFileTypes), defaultLocalNavigationPath,
                Properties.Resources.WordDocumentsExtensionsCaptionForLocalDialog);
        }

        public void InitializeViewModel(IEnumerable<string> supportedFileTypes, IEnumerable<string> extendedFileTypesForShowing,  Action<OpenDialogViewModel> handlerDialogCloseResult, string defaultLocalNavigationPath, string localDocumentPath = null)
        {
            this.supportedFileTypes = supportedFileTypes;
            this.extendedFileTypesForShowing = extendedFileTypesForShowing;
            this.handlerDialogCloseResult = handlerDialogCloseResult;
            this.defaultLocalNavigationPath = defaultLocalNavigationPath;
            // A preselected local path is resolved at once, using the file types stored just
            // above.
            if (!string.IsNullOrEmpty(localDocumentPath))
            {
                localFilePath = localDocumentPath;
                SetUpDocumentInfoByLocalPath();
            }
        }

        public void HandleWasDownloaded(DownloadDocumentForComparisonResult downloadResult)
        {
            if (shouldBeClosed)
            {
                // Enforces the call order: a previous download must be closed through
                // CloseDocumentIfNeeded before another is recorded.
                throw new InvalidOperationException("Document was not closed after previous download");
            }
            // Local documents need no cleanup; this includes local files recognized as stored
            // documents, since localFilePath is set for them.
            if (IsLocalDocument())
            {
                return;
            }
            // Only a successful download of a document that was not already open is tracked; any
            // other result is never closed by CloseDocumentIfNeeded.
            if (downloadResult.IsDownloadedSuccessfully && !downloadResult.IsAlreadyOpened)
            {
                shouldBeClosed = true;
                downloadedNdDocumentFilePath = downloadResult.LocalFileName;
            }
        }

        public bool CloseDocumentIfNeeded()
        {
            if (shouldBeClosed)
            {
                // Closes the downloaded copy without uploading it and with forced file deletion,
                // then clears the flag; the return value tells whether anything was closed.
                adapter.ProcessDocumentClosure(downloadedNdDocumentFilePath, doUpload: false, forceDeleteFileAfterClosing: true);
                shouldBeClosed = false;
                return true;
            }
            return false;
        }

        public void SetDownloadError()
        {
            DownloadError = Properties.Resources.FailedToDownloadDocumentForComparisonError;
        }

        public void ResetErrors()
        {
            DownloadError = string.Empty;
            ValidationError = string.Empty;
        }

        /// <summary>
        /// This check is independent of IsLocalDocument; a recognized local file makes both true.
        /// </summary>
        public bool IsNdDocument()
        {
            return selectedDocumentInfo != null;
        }

        public bool IsLocalDocument()
        {
            return !string.IsNullOrEmpty(localFilePath);
        }

        public StorageItemVersionInfo GetNdDocInfo()
        {
            return selectedDocumentInfo;
        }

        public string GetFilePathForLocalDocument()
        {
            return localFilePath;
        }
    }
}
