/*
 * Lets a user pick an original and a revised document, swap them and run a comparison. Whether
 * comparing is allowed is re-evaluated whenever either document's display name or additional info
 * changes. Running the command produces a local file for each side: a local document gives its
 * path directly, and any other document goes through the download function. The two results are
 * zipped, and then either the compare action runs on both paths or each failed side is marked.
 * InitializeViewModel must be called before CompareDocuments executes, because it supplies the
 * compare action and download function used then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// View model for compare documents panel
    /// </summary>
    public class CompareDocumentsViewModel : DialogReactiveObject
    {
        private readonly IExceptionLogger exceptionLogger;
        private readonly IMessageProvider messageProvider;

        private IDocumentToCompareViewModel originalDocument;
        private IDocumentToCompareViewModel revisedDocument;

        /// <summary>
        /// compareAction and downloadDocumentsFunc are set only by InitializeViewModel and stay
        /// null until then.
        /// </summary>
        private Action<string, string> compareAction;
        private bool isLoading;
        private Func<StorageItemVersionInfo, IObservable<DownloadDocumentForComparisonResult>> downloadDocumentsFunc;

        /// <summary>
        /// Holds the current UserError handler registration; it is replaced on each compare run and
        /// disposed when results arrive or the view unloads.
        /// </summary>
        private IDisposable errorHandlerObservable;

        /// <summary>
        /// Ctor
        /// </summary>
        public CompareDocumentsViewModel(IDocumentToCompareViewModel originalDocument,
            IDocumentToCompareViewModel revisedDocument,
            IExceptionLogger exceptionLogger,
            IMessageProvider messageProvider,
            ResizableDialogViewModel resizableDialogViewModel)
        {
            this.exceptionLogger = exceptionLogger;
            this.messageProvider = messageProvider;

            OriginalDocument = originalDocument;
            // The IsOriginalDocument flag follows the slot a view model sits in, and the swap
            // command reassigns it to keep that true.
            OriginalDocument.IsOriginalDocument = true;
            RevisedDocument = revisedDocument;
            RevisedDocument.IsOriginalDocument = false;

            ResizableDialogViewModel = resizableDialogViewModel;
            ResizableDialogViewModel.Initialize(GetType());

            // swap commands:
            SwapDocuments = ReactiveCommand.Create(
                this.WhenAnyValue(vm => vm.OriginalDocument.DocumentDisplayName,
                                vm => vm.RevisedDocument.DocumentDisplayName)
                    .Select(tuple => !string.IsNullOrEmpty(tuple.Item1) ||
                                     !string.IsNullOrEmpty(tuple.Item2)))
                .OnExecuteCompletedSafe(_ =>
                        {
                            // Swap is enabled when at least one side has a display name. The two
                            // view models trade places, then their flags are set again so the new
                            // original reports true.
                            var temp = OriginalDocument;
                            OriginalDocument = RevisedDocument;
                            RevisedDocument = temp;

                            OriginalDocument.IsOriginalDocument = true;
                            RevisedDocument.IsOriginalDocument = false;
                        }, exceptionLogger);

            // Compare commands
            CompareDocuments = new ReactiveCommand<Tuple<DownloadDocumentForComparisonResult, DownloadDocumentForComparisonResult>>(this.WhenAnyValue(
                vm => vm.OriginalDocument.DocumentDisplayName,
                vm => vm.RevisedDocument.DocumentDisplayName,
                vm => vm.OriginalDocument.NdDocumentAdditionalInfo,
                vm => vm.RevisedDocument.NdDocumentAdditionalInfo).Select(_ => CompareDocumentsCanExecute()), _ => DownloadDocuments());

            // CompareDocuments can execute when CompareDocumentsCanExecute allows it, and running
            // it calls DownloadDocuments. Each zipped result is handled here, and the subscription
            // is kept so ViewUnloaded can end it.
            var compareDisposable = CompareDocuments.SubscribeSafe(HandleDownloadResultAndExecuteComparison, exceptionLogger);
            // IsLoading mirrors the command's running state, and errors left by a previous run are
            // cleared on both sides as each new run starts.
            CompareDocuments.IsExecuting.SubscribeSafe(isExecuting =>
            {
                IsLoading = isExecuting;
                if (isExecuting)
                {
                    OriginalDocument.ResetErrors();
                    RevisedDocument.ResetErrors();
                }
            }, exceptionLogger);
            // A failure in either download surfaces here and goes to the logger, so
            // HandleDownloadResultAndExecuteComparison is not called for that run.
            CompareDocuments.ThrownExceptions.Subscribe(exceptionLogger.Handle);

            // view unloaded command
            ViewUnloaded = ReactiveCommand.Create().OnExecuteCompletedSafe(_ =>
            {
                // The null check covers an unload before any comparison has run.
                errorHandlerObservable?.Dispose();
                compareDisposable.Dispose();
            }, exceptionLogger);
        }

        /// <summary>
        /// Defines whether the controls are loading
        /// </summary>
        public bool IsLoading
        {
            get { return isLoading; }
            set { this.RaiseAndSetIfChanged(ref isLoading, value); }
        }

        /// <summary>
        /// Gets original document data
        /// </summary>
        public IDocumentToCompareViewModel OriginalDocument
        {
            get { return originalDocument; }
            private set { this.RaiseAndSetIfChanged(ref originalDocument, value); }
        }

        /// <summary>
        /// Gets revised document data
        /// </summary>
        public IDocumentToCompareViewModel RevisedDocument
        {
            get { return revisedDocument; }
            private set { this.RaiseAndSetIfChanged(ref revisedDocument, value); }
        }

        /// <summary>
        /// Indicates whether comparison settings should be shown in view
        /// </summary>
        public bool SupportComparisonSettings { get; private set; }

        /// <summary>
        /// Resize viewmodel
        /// </summary>
        public ResizableDialogViewModel ResizableDialogViewModel { get; private set; }

        /// <summary>
        /// Gets the command for swaping documents
        /// </summary>
        public IReactiveCommand<object> SwapDocuments { get; private set; }

        /// <summary>
        /// Gets the command for compare action
        /// </summary>
        public IReactiveCommand<Tuple<DownloadDocumentForComparisonResult, DownloadDocumentForComparisonResult>> CompareDocuments { get; private set; }

        /// <summary>
        /// Gets the command for View unloaded action
        /// </summary>
        public IReactiveCommand<object> ViewUnloaded { get; private set; }

        /// <summary>
        /// The rules are checked in order. Both names must be non-empty, and neither side may have
        /// a validation error. If both are Nd documents, they must differ in version number or
        /// storage item identifier: the same item at version 3 and 3 gives false, and at 3 and 4
        /// gives true. One Nd and one local document always qualify. Two local documents qualify
        /// only if their file paths differ.
        /// </summary>
        private bool CompareDocumentsCanExecute()
        {
            if (string.IsNullOrEmpty(OriginalDocument.DocumentDisplayName) ||
                string.IsNullOrEmpty(RevisedDocument.DocumentDisplayName))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(OriginalDocument.ValidationError) ||
                !string.IsNullOrEmpty(RevisedDocument.ValidationError))
            {
                return false;
            }

            if (OriginalDocument.IsNdDocument() && RevisedDocument.IsNdDocument())
            {
                var originalNdDocInfo = OriginalDocument.GetNdDocInfo();
                var revisedNdDocInfo = RevisedDocument.GetNdDocInfo();
                return originalNdDocInfo.VersionNumber != revisedNdDocInfo.VersionNumber ||
                       originalNdDocInfo.StorageItem.Identifier != revisedNdDocInfo.StorageItem.Identifier;
            }

            if (OriginalDocument.IsNdDocument() || RevisedDocument.IsNdDocument())
            {
                return true;
            }

            return OriginalDocument.GetFilePathForLocalDocument() != RevisedDocument.GetFilePathForLocalDocument();
        }

        /// <summary>
        /// Both download observables are built first. Then any earlier handler is disposed, and a
        /// new one answers every UserError with CancelOperation while the downloads run. Zip pairs
        /// the first result of each side and emits once both have produced one.
        /// </summary>
        private IObservable<Tuple<DownloadDocumentForComparisonResult, DownloadDocumentForComparisonResult>> DownloadDocuments()
        {
            var originalDocObs = DownloadDocument(OriginalDocument);
            var revisedDocObs = DownloadDocument(RevisedDocument);

            errorHandlerObservable?.Dispose();
            errorHandlerObservable = UserError.RegisterHandler(error =>
            {
                return Observable.Return(RecoveryOptionResult.CancelOperation);
            });

            return originalDocObs.Zip(revisedDocObs, Tuple.Create);
        }

        private IObservable<DownloadDocumentForComparisonResult> DownloadDocument(IDocumentToCompareViewModel doc)
        {
            // A local document needs no download, so a successful result carrying its own path is
            // returned at once.
            if (doc.IsLocalDocument())
            {
                return Observable.Return(new DownloadDocumentForComparisonResult
                {
                    IsDownloadedSuccessfully = true, LocalFileName = doc.GetFilePathForLocalDocument()
                });
            }

            // The download function is given the document's Nd info, and Do lets the document view
            // model react to each result as it passes through.
            var obs = downloadDocumentsFunc(doc.GetNdDocInfo());
            return obs.Do(doc.HandleWasDownloaded);
        }

        private void HandleDownloadResultAndExecuteComparison(Tuple<DownloadDocumentForComparisonResult, DownloadDocumentForComparisonResult> downloadRes)
        {
            try
            {
                // The error-handler registration ends once results arrive. If a download failed
                // instead, this method does not run and the registration stays until the next run
                // or unload.
                errorHandlerObservable.Dispose();
                if (downloadRes.Item1.IsDownloadedSuccessfully &&
                    downloadRes.Item2.IsDownloadedSuccessfully)
                {
                    // The compare action always gets the original path first and the revised path
                    // second.
                    compareAction(downloadRes.Item1.LocalFileName, downloadRes.Item2.LocalFileName);
                }
                else
                {
                    // Each side is checked on its own, so both can be marked with a download error
                    // in one run.
                    if (!downloadRes.Item1.IsDownloadedSuccessfully)
                    {
                        OriginalDocument.SetDownloadError();
                    }

                    if (!downloadRes.Item2.IsDownloadedSuccessfully)
                    {
                        RevisedDocument.SetDownloadError();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the compare action or the error marking is logged and shown
                // to the user as a documents-no-longer-available error rather than being rethrown.
                exceptionLogger.Log(ex, true);
                messageProvider.ShowError(Properties.Resources.DocumentsAreNoLongerAvailableComparizonError);
            }
            finally
            {
                // Runs whether the comparison succeeded, failed or threw, so each document gets
                // the chance to close.
                OriginalDocument.CloseDocumentIfNeeded();
                RevisedDocument.CloseDocumentIfNeeded();
            }
        }

        /// <summary>
        /// Initializes underling document view models
        /// </summary>
        public void InitializeViewModel(IEnumerable<string> supportedFileTypes,
            IEnumerable<string> extendedFileTypesForShowing,
            Action<OpenDialogViewModel> handlerDialogCloseResult,
            Action<string, string> compareAction,
            Func<StorageItemVersionInfo, IObservable<DownloadDocumentForComparisonResult>> downloadDocumentsFunc,
            string defaultLocalNavigationPath, string currentDocumentPath,
            bool supportComparisonSettings = true)
        {
            // Both sides share the file types, dialog-close handler and navigation path, but only
            // the original receives currentDocumentPath; the revised side is given null.
            OriginalDocument.InitializeViewModel(supportedFileTypes, extendedFileTypesForShowing,
                handlerDialogCloseResult, defaultLocalNavigationPath, currentDocumentPath);

            RevisedDocument.InitializeViewModel(supportedFileTypes, extendedFileTypesForShowing,
                handlerDialogCloseResult, defaultLocalNavigationPath, null);

            this.compareAction = compareAction;
            this.downloadDocumentsFunc = downloadDocumentsFunc;
            SupportComparisonSettings = supportComparisonSettings;
        }
    }
}
