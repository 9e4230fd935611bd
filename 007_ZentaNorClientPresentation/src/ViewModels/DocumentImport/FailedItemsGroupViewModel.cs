/*
 * Lets a group of the failed items report start or cancel retries for all of its items at once.
 * Both commands update the group's IsRetrying flag, which enables one command and disables the
 * other. They pass the retrying state down to the items, report the number of items being retried
 * to the shared calculator, and then ask the import session manager to act on the chosen item ids
 * for the current user.
 */
using System;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Presentation.ViewModels.GroupedList;
using ZentaNor.DocumentImport.Contracts.Enumerations;
using ZentaNor.DocumentImport.Contracts.Interfaces;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentImport
{
    /// <summary>
    /// A group of the failed items report (one failure category), collapsed or expanded, whose items can be retried
    /// together, or their retries cancelled, when the category allows retries.
    /// </summary>
    public class FailedItemsGroupViewModel : GroupViewModel<FailedItemViewModel>
    {
        private readonly IImportSessionManager importSessionManager;
        private readonly INdFileExplorerAdapter fileExplorerAdapter;
        private readonly ActiveItemsNumberCalculator retryingItemsNumberCalculator;
        private bool isRetrying;

        public FailedItemsGroupViewModel(string header, string automationId, IReactiveList<FailedItemViewModel> source,
            Func<FailedItemViewModel, bool> filter, IImportSessionManager importSessionManager, INdFileExplorerAdapter fileExplorerAdapter,
            ActiveItemsNumberCalculator retryingItemsNumberCalculator, bool collapsed)
            : base(header, automationId, source, filter, isExpanded: !collapsed)
        {
            this.importSessionManager = importSessionManager;
            this.fileExplorerAdapter = fileExplorerAdapter;
            this.retryingItemsNumberCalculator = retryingItemsNumberCalculator;

            // Retry is enabled only while the group is not retrying, and cancel only while it is,
            // so the two are never enabled together; DisposeWith ties both commands to this view
            // model's lifetime.
            RetryCommand = ReactiveCommand.Create(this.WhenAnyValue(vm => vm.IsRetrying, retrying => !retrying)).DisposeWith(this);
            RetryCommand.Subscribe(_ => Retry());
            CancelRetryCommand = ReactiveCommand.Create(this.WhenAnyValue(vm => vm.IsRetrying)).DisposeWith(this);
            CancelRetryCommand.Subscribe(_ => CancelRetry());
        }

        public FailureCategory FailureCategory { get; set; }

        public bool CanRetry { get; set; }

        public bool IsRetrying
        {
            get => isRetrying;
            private set => this.RaiseAndSetIfChanged(ref isRetrying, value);
        }

        public IReactiveCommand<object> RetryCommand { get; }

        public IReactiveCommand<object> CancelRetryCommand { get; }

        /// <summary>Shows the group's retriable items as retrying (or not).</summary>
        public void SetRetryingState(bool retrying)
        {
            // A group whose category cannot be retried never shows as retrying, whatever is asked.
            // Example: five items, three with CanRetry, retrying true on a retriable group: the
            // calculator gets 3 and those three items turn pending. With retrying false it gets 0
            // and they are cleared.
            IsRetrying = retrying && CanRetry;
            retryingItemsNumberCalculator.SetItemsCount(IsRetrying ? Items.Count(item => item.CanRetry) : 0);
            foreach (var item in Items.Where(item => item.CanRetry))
            {
                item.SetRetryingVisualState(IsRetrying);
            }
        }

        private void Retry()
        {
            SetRetryingState(true);
            // Only the items that can be retried are sent, which is the same set that was just
            // marked.
            var ids = Items.Where(item => item.CanRetry).Select(item => item.ItemId).ToList();
            importSessionManager.Retry(fileExplorerAdapter.GetCurrentUserId().Result, ids, isUserAction: true);
        }

        private void CancelRetry()
        {
            // Ids are taken before SetRetryingState(false), because that call clears
            // IsPendingRetry and IsRetrying on the items, and this query would then find none.
            var ids = Items.Where(item => item.IsPendingRetry || item.IsRetrying).Select(item => item.ItemId).ToList();
            SetRetryingState(false);
            importSessionManager.CancelRetries(fileExplorerAdapter.GetCurrentUserId().Result, ids);
        }
    }
}
