/*
 * Holds the retry limit passed when activating the activity list window.
 */
namespace ZentaNor.SyncClient.Infrastructure.Helpers
{
    public static class ConstantValues
    {
        public const int MaxRetryActivateCount = 5;
    }
}
