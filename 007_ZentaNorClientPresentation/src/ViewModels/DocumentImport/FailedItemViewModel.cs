using System;
using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.DocumentImport.Contracts.Enumerations;
using ZentaNor.DocumentImport.Contracts.Models;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentImport
{
    /// <summary>
    /// An item that an import session could not import, in the failed items report: why it failed, and its retry state
    /// (pending, retrying, cancelling), which it tells the report through <see cref="RetryingChanged" /> and <see cref="CanRetryChanged" />.
    /// </summary>
    public class FailedItemViewModel : ViewModelReactiveObject
    {
        private string errorMessage;
        private bool canRetry;
        private bool isRetrying;
        private bool isPendingRetry;
        private bool isCancelling;

        public event EventHandler<bool> RetryingChanged;

        public event EventHandler<bool> CanRetryChanged;

        public ImportSessionItem Item { get; private set; }

        public Guid ItemId => Item?.Id ?? Guid.Empty;

        public List<Guid> FailedParents => Item?.FailedParents;

        public FailureCategory? FailureCategory => Item?.ImportFailureDetails?.FailureCategory;

        public string ErrorMessage
        {
            get => errorMessage;
            private set => this.RaiseAndSetIfChanged(ref errorMessage, value);
        }

        public bool CanRetry
        {
            get => canRetry;
            private set
            {
                if (canRetry == value)
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref canRetry, value);
                CanRetryChanged?.Invoke(this, value);
            }
        }

        public bool IsRetrying
        {
            get => isRetrying;
            private set => this.RaiseAndSetIfChanged(ref isRetrying, value);
        }

        public bool IsPendingRetry
        {
            get => isPendingRetry;
            private set => this.RaiseAndSetIfChanged(ref isPendingRetry, value);
        }

        public bool IsCancelling
        {
            get => isCancelling;
            set => this.RaiseAndSetIfChanged(ref isCancelling, value);
        }

        public void Initialize(ImportSessionItem item)
        {
            Item = item;
            ErrorMessage = item.ImportFailureDetails?.ErrorMessage;
            CanRetry = item.ImportFailureDetails?.IsRetriable ?? false;
            IsPendingRetry = item.RescheduleManualRetry;
        }

        /// <summary>Shows the item as waiting for its retry (or not), and tells the report when that changes.</summary>
        public void SetRetryingVisualState(bool retrying)
        {
            var wasRetrying = IsPendingRetry || IsRetrying;
            IsPendingRetry = retrying;
            if (!retrying)
            {
                IsRetrying = false;
                IsCancelling = false;
            }

            if (wasRetrying != retrying)
            {
                RetryingChanged?.Invoke(this, retrying);
            }
        }

        /// <summary>Takes the import's status message about this item; returns whether the item failed again (its group may change).</summary>
        public bool OnDocumentImportStatusMessage(DocumentImportStatusMessage message)
        {
            switch (message.Status)
            {
                case DocumentImportProgressStatus.Uploading:
                    IsPendingRetry = false;
                    IsRetrying = true;
                    return false;
                case DocumentImportProgressStatus.Failed:
                    ErrorMessage = message.ErrorMessage;
                    SetRetryingVisualState(false);
                    return true;
                default:
                    SetRetryingVisualState(false);
                    CanRetry = false;
                    return false;
            }
        }
    }
}
