/*
 * Enumerates the reasons saving from Outlook fails, from a missing extension through server and
 * connection errors to duplicate conflicts.
 */
namespace ZentaNor.Client.Common.Contracts.Models
{
    public enum SaveOutlookErrorType
    {
        NoExtension,
        Canceled,
        InternalOutlookError,
        ServerError,
        Unauthenticated,
        NoInternet,
        FailedToSave,
        NoRelevantDataInDatabase,
        NoConnectionToExchangeServer,
        DuplicateConflict,
    }
}
