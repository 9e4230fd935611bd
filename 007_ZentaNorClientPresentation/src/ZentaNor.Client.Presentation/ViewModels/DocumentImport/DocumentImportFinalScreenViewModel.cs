/*
 * Builds the summary screen shown after a document import, from one of two sources.
 * LoadImportSessionResult takes a given session or fetches the current user's active one in the
 * background, flattens its item tree into files, counts those not uploaded and groups them by
 * failure category. SetImportSessionResultData instead takes ready report records with file
 * counts. Both paths end in FillViewModelBaseData, which derives the overall result, its message,
 * the per-category failure view models and the destination container later read by
 * OnOpenTargetLocation. Each new load, and Clear, cancels and disposes the previous load before
 * anything else changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.DocumentImport.Contracts.Enumerations;
using ZentaNor.DocumentImport.Contracts.Interfaces;
using ZentaNor.DocumentImport.Contracts.Models;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Client.Presentation.Properties;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentImport
{
    public class DocumentImportFinalScreenViewModel : ViewModelReactiveObject
    {
        private readonly IImportSessionManager importSessionManager;
        private readonly INdFileExplorerAdapter fileExplorerAdapter;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IInjectionContainer injectionContainer;
        private readonly IProcessesHelper processesHelper;

        private ImportSessionResult importSessionResult;
        private string importSessionResultMessage;
        /// <summary>
        /// Token source and subscription of the load in progress; CancelImportSessionResultLoading
        /// cancels, disposes and nulls both.
        /// </summary>
        private CancellationTokenSource loadingCancellationSource;
        private IDisposable loadingObservable;
        private bool isLoading;
        private List<FinalScreenFailureMessageViewModel> failureMessages;
        /// <summary>
        /// Destination of the last filled result; both become null when the result data is null,
        /// which makes the open-location command do nothing.
        /// </summary>
        private string containerId;
        private StorageItemType? containerType;
        /// <summary>
        /// Set true only by SetImportSessionResultData; each LoadImportSessionResult call resets it
        /// to false.
        /// </summary>
        private bool isSessionFinalized;

        public DocumentImportFinalScreenViewModel(IImportSessionManager importSessionManager,
            INdFileExplorerAdapter fileExplorerAdapter,
            IExceptionLogger exceptionLogger,
            IInjectionContainer injectionContainer,
            IProcessesHelper processesHelper)
        {
            this.importSessionManager = importSessionManager;
            this.fileExplorerAdapter = fileExplorerAdapter;
            this.exceptionLogger = exceptionLogger;
            this.injectionContainer = injectionContainer;
            this.processesHelper = processesHelper;

            OpenTargetLocationCommand = ReactiveUI.ReactiveCommand.Create()
                .DisposeWith(this);

            // Each execution of the command runs OnOpenTargetLocation, with the exception logger
            // handed to the subscription helper.
            OpenTargetLocationCommand.SubscribeSafe(_ => OnOpenTargetLocation(), exceptionLogger);
        }

        public ImportSessionResult ImportSessionResult
        {
            get => importSessionResult;
            set => this.RaiseAndSetIfChanged(ref importSessionResult, value);
        }

        public string ImportSessionResultMessage
        {
            get => importSessionResultMessage;
            set => this.RaiseAndSetIfChanged(ref importSessionResultMessage, value);
        }

        public bool IsLoading
        {
            get => isLoading;
            set => this.RaiseAndSetIfChanged(ref isLoading, value);
        }

        public List<FinalScreenFailureMessageViewModel> FailureMessages
        {
            get => failureMessages;
            set => this.RaiseAndSetIfChanged(ref failureMessages, value);
        }

        public bool IsSessionFinalized
        {
            get => isSessionFinalized;
            set => this.RaiseAndSetIfChanged(ref isSessionFinalized, value);
        }

        /// <summary>
        /// Assigned only by SetImportSessionResultData.
        /// </summary>
        public string ReportsFolderPath { get; private set; }

        /// <summary>
        /// Filled only by the load path, with the items whose state is not Uploaded; the report
        /// path leaves it unchanged.
        /// </summary>
        public IEnumerable<ImportSessionItem> UnsuccessfulItems { get; private set; }

        public IReactiveCommand<object> OpenTargetLocationCommand { get; private set; }

        /// <summary>
        /// The pending load is cancelled first, so its subscription is disposed and cannot refill
        /// the fields being reset here.
        /// </summary>
        public void Clear()
        {
            CancelImportSessionResultLoading();
            UnsuccessfulItems = null;
            FailureMessages?.Clear();
            ImportSessionResult = ImportSessionResult.None;
            ImportSessionResultMessage = string.Empty;
        }

        /// <summary>
        /// With no session given, the active session of the current user is fetched inside the
        /// background work, so the caller never blocks.
        /// </summary>
        public void LoadImportSessionResult(ImportSession session = null)
        {
            CancelImportSessionResultLoading();

            loadingCancellationSource = new CancellationTokenSource();
            IsSessionFinalized = false;
            IsLoading = true;
            UnsuccessfulItems = null;

            // Observable.Start runs the work off the calling thread and yields an inner
            // observable, which Switch flattens into the single result passed to
            // SetImportSessionResult.
            loadingObservable = Observable.Start(() =>
                {
                    var currentSession = session 
                        ?? importSessionManager.GetActiveSession(fileExplorerAdapter.GetCurrentUserId()
                            .ToResult<string>(), loadingCancellationSource.Token);

                    // A missing session or a cancelled load yields null data, which later maps to
                    // the Failed result and its fixed message.
                    if (currentSession == null || loadingCancellationSource.IsCancellationRequested)
                    {
                        return Observable.Return(default(ImportSessionResultData));
                    }

                    var allSessionItems = GetFileItemsFromImportSession(currentSession, loadingCancellationSource.Token);

                    // Every item not in the Uploaded state counts as failed, whatever its other
                    // state.
                    var allFailedSessionItems = allSessionItems.AsParallel()
                        .WithCancellation(loadingCancellationSource.Token)
                        .Where(item => item.State != ImportSessionItemState.Uploaded)
                        .ToList();

                    // Counts failed files per category, e.g. two items in category A and one in B
                    // give {A: 2, B: 1}; each failed item needs non-null ImportFailureDetails.
                    var failedItemsData = allFailedSessionItems.AsParallel().WithCancellation(loadingCancellationSource.Token)
                        .GroupBy(item => item.ImportFailureDetails.FailureCategory)
                        .ToDictionary(item => item.Key, item => item.Count());

                    // Cancellation is checked again so that a load cancelled during flattening or
                    // grouping gives null rather than partial counts.
                    return loadingCancellationSource.IsCancellationRequested
                        ? Observable.Return(default(ImportSessionResultData))
                        : Observable.Return(new ImportSessionResultData(allSessionItems, allFailedSessionItems,
                            failedItemsData, currentSession.DestinationId, (StorageItemType)currentSession.DestinationType));
                })
                .Switch()
                .Catch<ImportSessionResultData, Exception>(ex =>
                {
                    // Any error is logged and turned into null data, so the screen shows Failed
                    // instead of staying in the loading state.
                    exceptionLogger.Log(ex);
                    IsLoading = false;
                    return Observable.Return<ImportSessionResultData>(null);
                })
                .SubscribeUISafe(SetImportSessionResult, exceptionLogger);
        }

        /// <summary>
        /// Records {successful, 5}, {failed, A, 2} and {failed, B, 1} give 8 files in all, 3 failed
        /// and {A: 2, B: 1}; each unsuccessful record must carry a category, and categories must
        /// not repeat, or ToDictionary throws.
        /// </summary>
        public void SetImportSessionResultData(List<ImportSessionReportRecord> importSessionReport, string reportsFolderPath,
             string destinationId, StorageItemType destinationType)
        {
            IsSessionFinalized = true;
            ReportsFolderPath = reportsFolderPath;

            var sessionResultData = new ImportSessionResultDataShort(
                 importSessionReport.Sum(i => i.NumberOfFiles),
                 importSessionReport.Where(i => !i.IsSuccessful).Sum(i => i.NumberOfFiles),
                 importSessionReport.Where(i => !i.IsSuccessful).ToDictionary(i => i.FailureCategory.Value, i => i.NumberOfFiles),
                 destinationId, destinationType);

            FillViewModelBaseData(sessionResultData);
        }

        /// <summary>
        /// The finally block clears IsLoading even when filling the view model throws.
        /// </summary>
        private void SetImportSessionResult(ImportSessionResultData importSessionResultData)
        {
            try
            {
                FillViewModelBaseData(importSessionResultData);
                UnsuccessfulItems = importSessionResultData?.FailedSessionItems;
            }
            finally
            {
                IsLoading = false;
            }
        }

        private void FillViewModelBaseData(ImportSessionResultDataShort importSessionResultData)
        {
            containerId = importSessionResultData?.ContainerId;
            containerType = importSessionResultData?.ContainerType;
            ImportSessionResult = GetImportSessionResult(importSessionResultData);
            ImportSessionResultMessage = GetImportSessionResultMessages(ImportSessionResult, importSessionResultData);
            FailureMessages = GetFailureMessages(importSessionResultData?.FailedItemsData);
        }

        /// <summary>
        /// Null data maps to Failed. Otherwise 0 failed gives Successful, fewer failed than total
        /// gives PartiallyFailed and failed equal to total gives Failed. For example, 3 of 10
        /// failed gives PartiallyFailed, and a session with 0 files counts as Successful.
        /// </summary>
        private ImportSessionResult GetImportSessionResult(ImportSessionResultDataShort importSessionResultData)
        {
            if (importSessionResultData == null)
            {
                return ImportSessionResult.Failed;
            }

            var sessionResult = importSessionResultData.FailedSessionItemsCount == 0
                ? ImportSessionResult.Successful
                : (importSessionResultData.FailedSessionItemsCount != importSessionResultData.AllSessionItemsCount
                    ? ImportSessionResult.PartiallyFailed : ImportSessionResult.Failed);

            return sessionResult;
        }

        /// <summary>
        /// The partial format receives the succeeded and total counts, e.g. 7 and 10 when 3 of 10
        /// failed. The Failed branch uses fixed text, so it is the only branch that tolerates null
        /// data.
        /// </summary>
        private string GetImportSessionResultMessages(ImportSessionResult sessionResult, ImportSessionResultDataShort importSessionResultData)
        {
            var message = sessionResult == ImportSessionResult.Successful 
                ? string.Format(Resources.ImportSessionSuccessfulResultMessageFormat, importSessionResultData.AllSessionItemsCount)
                : (sessionResult == ImportSessionResult.PartiallyFailed 
                ? string.Format(Resources.ImportSessionPartiallyFailedResultMessageFormat, importSessionResultData.AllSessionItemsCount - importSessionResultData.FailedSessionItemsCount, importSessionResultData.AllSessionItemsCount)
                : Resources.ImportSessionFailedResultMessage);

            return message;
        }

        /// <summary>
        /// Returns files only, in depth-first order of the tree. When cancellation is requested it
        /// stops early and returns a partial list, which the caller discards after its own
        /// cancellation check.
        /// </summary>
        private List<ImportSessionItem> GetFileItemsFromImportSession(ImportSession importSession, CancellationToken cancellationToken)
        {
            var fileItems = new List<ImportSessionItem>();

            foreach (var rootItem in importSession.RootItems.TakeWhile(_ => !cancellationToken.IsCancellationRequested))
            {
                TraverseTreeNode(rootItem, fileItems, cancellationToken);
            }

            return fileItems;
        }

        /// <summary>
        /// A file adds itself; a folder adds only the files beneath it, and an empty or childless
        /// folder adds nothing.
        /// </summary>
        private void TraverseTreeNode(ImportSessionItem importSessionItem, List<ImportSessionItem> resultList,
             CancellationToken cancellationToken)
        {
            if (!importSessionItem.IsFolder)
            {
                resultList.Add(importSessionItem);
                return;
            }

            if (importSessionItem.ChildItems == null || !importSessionItem.ChildItems.Any())
            {
                return;
            }

            foreach (var childItem in importSessionItem.ChildItems.TakeWhile(_ => !cancellationToken.IsCancellationRequested))
            {
                TraverseTreeNode(childItem, resultList, cancellationToken);
            }
        }

        /// <summary>
        /// Can be called with nothing loading, because every step is null-guarded. The token is
        /// cancelled before its source is disposed, and the subscription is disposed last so that
        /// no late result is delivered.
        /// </summary>
        private void CancelImportSessionResultLoading()
        {
            loadingCancellationSource?.Cancel();
            loadingCancellationSource?.Dispose();
            loadingCancellationSource = null;
            loadingObservable?.Dispose();
            loadingObservable = null;
        }

        /// <summary>
        /// A new view model is resolved from the container for each category. The stable descending
        /// sort moves those whose IsErrorMessage is true ahead of the rest and keeps dictionary
        /// order within each group.
        /// </summary>
        private List<FinalScreenFailureMessageViewModel> GetFailureMessages(Dictionary<FailureCategory, int> failedItemsData)
        {
            var failureMessages = new List<FinalScreenFailureMessageViewModel>();

            if (failedItemsData == null)
            {
                return failureMessages;
            }

            foreach (var failedItemData in failedItemsData)
            {
                var viewModel = injectionContainer.Resolve<FinalScreenFailureMessageViewModel>();
                viewModel.Initialize(failedItemData.Key, failedItemData.Value);
                failureMessages.Add(viewModel);
            }

            return failureMessages.OrderByDescending(i => i.IsErrorMessage).ToList();
        }

        /// <summary>
        /// Does nothing until a result with a destination has been filled, or when the adapter
        /// returns a blank link.
        /// </summary>
        private void OnOpenTargetLocation()
        {
            if (string.IsNullOrEmpty(containerId) || !containerType.HasValue)
            {
                return;
            }

            var link = fileExplorerAdapter.GetContainerLink(containerId, containerType.Value);

            if (!string.IsNullOrWhiteSpace(link))
            {
                processesHelper.StartProcess(link);
            }
        }

        /// <summary>
        /// Full load result; its counts come from the list sizes, and a null list counts as 0.
        /// </summary>
        private class ImportSessionResultData : ImportSessionResultDataShort
        {
            public ImportSessionResultData(IList<ImportSessionItem> allSessionItems, IList<ImportSessionItem> failedSessionItems, Dictionary<FailureCategory, int> failedItemsData, 
                string containerId, StorageItemType containerType)
                : base(allSessionItems?.Count ?? 0, failedSessionItems?.Count ?? 0, failedItemsData, containerId, containerType)
            {
                AllSessionItems = allSessionItems;
                FailedSessionItems = failedSessionItems;
            }

            public IList<ImportSessionItem> AllSessionItems { get; private set; }

            public IList<ImportSessionItem> FailedSessionItems { get; private set; }
        }

        /// <summary>
        /// Counts-only form built by the report path; the load path uses the derived class so
        /// FillViewModelBaseData can handle both sources.
        /// </summary>
        private class ImportSessionResultDataShort
        {
            public ImportSessionResultDataShort(int allSessionItemsCount, int failedSessionItemsCount, Dictionary<FailureCategory, int> failedItemsData,
                string containerId, StorageItemType containerType)
            {
                AllSessionItemsCount = allSessionItemsCount;
                FailedSessionItemsCount = failedSessionItemsCount;
                FailedItemsData = failedItemsData;
                ContainerId = containerId;
                ContainerType = containerType;
            }

            public int AllSessionItemsCount { get; private set; }

            public int FailedSessionItemsCount { get; private set; }

            public string ContainerId { get; private set; }

            public StorageItemType ContainerType { get; private set; }

            public Dictionary<FailureCategory, int> FailedItemsData { get; private set; }
        }
    }
}
