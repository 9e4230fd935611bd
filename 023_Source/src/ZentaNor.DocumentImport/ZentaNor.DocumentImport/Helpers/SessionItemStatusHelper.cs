namespace ZentaNor.DocumentImport.Helpers
{
    using ZentaNor.DocumentImport.Contracts.Enumerations;
    using ZentaNor.DocumentImport.Contracts.Models;
    using ZentaNor.DocumentImport.DAL.Models;
    using ZentaNor.DocumentImport.DAL.Models.Enumerations;
    using ZentaNor.DocumentImport.Extensions;
    using ZentaNor.DocumentImport.Interfaces;
    using ZentaNor.DocumentImport.Models;
    using ZentaNor.DocumentImport.Properties;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// An implementation of <see cref="ISessionItemStatusHelper"/> interface to get status information of the session item.
    /// </summary>
    internal class SessionItemStatusHelper : ISessionItemStatusHelper
    {
        /// <summary>
        /// Gets status and failure information of the session item.
        /// </summary>
        /// <param name="importSessionItemState">Session item state. Fails to get status if <see cref="ImportEntryState.Pending"/>.</param>
        /// <param name="importSessionItemErrorCode">Session item error code, if any.</param>
        /// <param name="importSessionItemErrors">Session item errors, can be <see langword="null"/>.</param>
        /// <param name="parentSessionItemState">The parent session item state, if any.</param>
        /// <param name="parentSessionItemErrorCode">The parent session item error code, if any.</param>
        /// <param name="sessionState">Session state.</param>
        /// <param name="isExplicitlyCanceled">
        /// Indicates whether session item has been explicitly marked as canceled,
        /// To avoid setting <see cref="ImportSessionItemState.ParentStateFailure"/> as its state.</param>
        /// <returns>An instance of <see cref="SessionItemStatusDescription"/> containing session item status and failure information.</returns>
        /// <exception cref="InvalidOperationException">Invalid argument type <paramref name="importSessionItemState"/>.</exception>
        public SessionItemStatusDescription GetSessionItemStatusDescription(
            ImportEntryState importSessionItemState,
            ErrorCode importSessionItemErrorCode,
            IList<ImportError> importSessionItemErrors,
            ImportSessionItemState? parentSessionItemState,
            ErrorCode? parentSessionItemErrorCode,
            SessionState sessionState,
            bool isExplicitlyCanceled)
        {
            var sessionItemStatusDescription = new SessionItemStatusDescription
            {
                State = importSessionItemState.ToImportSessionItemState(),
                ErrorCode = importSessionItemErrorCode
            };

            // override the session item state if error happened in the parent
            if ((!isExplicitlyCanceled && importSessionItemState.ShouldOverride())
                && ((parentSessionItemState == ImportSessionItemState.ParentStateFailure && parentSessionItemErrorCode != null)
                || (sessionState.ToImportSessionState() == ImportSessionState.Failure && parentSessionItemState == default(ImportSessionItemState))))
            {
                sessionItemStatusDescription.State = ImportSessionItemState.ParentStateFailure;

                sessionItemStatusDescription.ErrorCode = parentSessionItemErrorCode == ErrorCode.ImportRetriesExhaustedError ||
                                                         parentSessionItemErrorCode == ErrorCode.ImportParentStateSkippedError
                        ? ErrorCode.ImportParentStateSkippedError
                        : ErrorCode.ImportParentStateFailure;
            }

            var failureCategory = FailureCategory.NoFailure;
            string errorMessage = string.Empty;
            bool shouldRetryImportFailure = true;

            switch (sessionItemStatusDescription.State)
            {
                case ImportSessionItemState.Canceled:
                    failureCategory = FailureCategory.Canceled;
                    errorMessage = Resources.DocumentImportCanceledError;
                    break;

                case ImportSessionItemState.Ignored:
                    failureCategory = FailureCategory.Validation;
                    switch (importSessionItemErrorCode)
                    {
                        case ErrorCode.ImportZeroSizeWarning:
                            errorMessage = Resources.DocumentImportZeroByteSizeError;
                            break;

                        case ErrorCode.ImportTooBigWarning:
                            errorMessage = Resources.DocumentImportFileTooBigError;
                            break;

                        case ErrorCode.ImportInvalidExtensionWarning:
                        case ErrorCode.TxtEmeError:
                            errorMessage = Resources.DocumentImportInvalidExtensionError;
                            break;

                        case ErrorCode.ImportFileIsTooBigForDestination:
                            errorMessage = Resources.DocumentImportFileTooBigForDestinationError;
                            break;
                    }

                    shouldRetryImportFailure = false;
                    break;

                default:
                    switch (sessionItemStatusDescription.ErrorCode)
                    {
                        case ErrorCode.ImportParentStateFailure:
                            failureCategory = FailureCategory.ParentFolder;
                            errorMessage = Resources.DocumentImportParentFolderFailureGroupHeader;
                            break;

                        case ErrorCode.ImportExceptionError:
                            failureCategory = FailureCategory.ImportException;
                            errorMessage = importSessionItemErrors?.LastOrDefault()?.Message; // use last error message
                            break;

                        case ErrorCode.ImportRemovedFromZentaNorError:
                            failureCategory = FailureCategory.RemovedFromND;
                            errorMessage = importSessionItemErrors?.LastOrDefault()?.Message; // use last error message
                            shouldRetryImportFailure = false;
                            break;

                        case ErrorCode.ImportRetriesExhaustedError:
                            failureCategory = FailureCategory.RetryLimitExceeded;
                            errorMessage = Resources.DocumentImportRetriesExhaustedError
                                           + "\n" + importSessionItemErrors?.LastOrDefault()?.Message; // use last error message
                            shouldRetryImportFailure = false;
                            break;

                        case ErrorCode.ImportParentStateSkippedError:
                            failureCategory = FailureCategory.RetryLimitExceeded;
                            errorMessage = Resources.DocumentImportParentFolderFailureGroupHeader;
                            shouldRetryImportFailure = false;
                            break;

                        default:
                            failureCategory = FailureCategory.NoFailure;
                            errorMessage = importSessionItemErrors?.LastOrDefault()?.Message ?? Resources.PreviousErrorIsFixedMessage; // use last error message
                            break;
                    }

                    break;
            }

            sessionItemStatusDescription.ImportFailureDetails = new ImportFailureDetails(failureCategory, errorMessage, shouldRetryImportFailure);

            return sessionItemStatusDescription;
        }
    }
}
