/*
 * Outlook save error kinds, numbered by position from NoExtension at 0.
 */
namespace ZentaNor.Client.Common.Models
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
        NoConnectionToExchangeServer
    }
}
