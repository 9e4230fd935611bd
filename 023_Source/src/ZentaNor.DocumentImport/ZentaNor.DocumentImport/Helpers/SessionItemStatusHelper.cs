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
                && (parentSessionItemState == ImportSessionItemState.Failed && parentSessionItemErrorCode != null))
            {
                // The parent's failure replaces the item's own state only when the item was not
                // explicitly canceled, its state allows overriding, and the parent failed with a
                // known code.
                sessionItemStatusDescription.State = ImportSessionItemState.Failed;

                // A parent whose retries ran out maps to ParentFolderRetriesExhausted. Any other
                // parent code maps to ParentFolderFailedToCreate. The item's own error code is
                // discarded.
                sessionItemStatusDescription.ErrorCode = parentSessionItemErrorCode == ErrorCode.RetriesExhausted ||
                                                         parentSessionItemErrorCode == ErrorCode.ParentFolderRetriesExhausted
                        ? ErrorCode.ParentFolderRetriesExhausted
                        : ErrorCode.ParentFolderFailedToCreate;
            }

            var failureCategory = FailureCategory.GenericError;
            string errorMessage = string.Empty;
            // Retry is allowed unless a branch below clears it.
            bool shouldRetryImportFailure = true;

            // This switches on the possibly overridden state, not the state passed in.
            switch (sessionItemStatusDescription.State)
            {
                case ImportSessionItemState.Canceled:
                    failureCategory = FailureCategory.Canceled;
                    errorMessage = Resources.DocumentImportCanceledError;
                    break;

                case ImportSessionItemState.InvalidItem:
                    failureCategory = FailureCategory.InvalidItem;
                    // This uses the item's own code. The branch is reached only without the parent
                    // override, since the override sets Failed. Codes not listed leave the message
                    // empty.
                    switch (importSessionItemErrorCode)
                    {
                        case ErrorCode.ZeroSizeFile:
                            errorMessage = Resources.DocumentImportZeroByteSizeError;
                            break;

                        case ErrorCode.FileTooBig:
                            errorMessage = Resources.DocumentImportFileTooBigError;
                            break;

                        case ErrorCode.InvalidFileExtension:
                        case ErrorCode.EmptyFileExtension:
                            errorMessage = Resources.DocumentImportInvalidExtensionError;
                            break;

                        case ErrorCode.FileTooBigForDestination:
                            errorMessage = Resources.DocumentImportFileTooBigForDestinationError;
                            break;
                    }

                    // Invalid items are never offered for retry, whatever their error code.
                    shouldRetryImportFailure = false;
                    break;

                default:
                    // This switches on the possibly overridden code, so a parent failure lands in
                    // one of the ParentFolder cases. Completed and other non-failure states also
                    // land here and get failure details.
                    switch (sessionItemStatusDescription.ErrorCode)
                    {
                        case ErrorCode.ParentFolderFailedToCreate:
                            failureCategory = FailureCategory.ParentFolderFailedToCreate;
                            errorMessage = Resources.DocumentImportParentFolderFailureGroupHeader;
                            break;

                        case ErrorCode.InvalidProfiles:
                            failureCategory = FailureCategory.InvalidProfileAttributes;
                            // The message is null when there are no errors, unlike the generic
                            // case, which falls back to a resource.
                            errorMessage = importSessionItemErrors?.LastOrDefault()?.Message; // use last error message
                            break;

                        case ErrorCode.InvalidMetadata:
                            failureCategory = FailureCategory.InvalidMetadata;
                            errorMessage = importSessionItemErrors?.LastOrDefault()?.Message; // use last error message
                            shouldRetryImportFailure = false;
                            break;

                        case ErrorCode.RetriesExhausted:
                            failureCategory = FailureCategory.RetriesExhausted;
                            // With no errors, concatenating null adds nothing, leaving the header
                            // followed by a newline.
                            errorMessage = Resources.DocumentImportRetriesExhaustedError
                                           + "\n" + importSessionItemErrors?.LastOrDefault()?.Message; // use last error message
                            shouldRetryImportFailure = false;
                            break;

                        case ErrorCode.ParentFolderRetriesExhausted:
                            failureCategory = FailureCategory.RetriesExhausted;
                            errorMessage = Resources.DocumentImportParentFolderFailureGroupHeader;
                            shouldRetryImportFailure = false;
                            break;

                        default:
                            failureCategory = FailureCategory.GenericError;
                            // The fallback applies only when there is no error or the last error
                            // has no message.
                            errorMessage = importSessionItemErrors?.LastOrDefault()?.Message ?? Resources.PreviousErrorIsFixedMessage; // use last error message
                            break;
                    }

                    break;
            }

            // Details are always attached, even for states that did not fail.
            sessionItemStatusDescription.ImportFailureDetails = new ImportFailureDetails(failureCategory, errorMessage, shouldRetryImportFailure);

            return sessionItemStatusDescription;
        }
    }
}
