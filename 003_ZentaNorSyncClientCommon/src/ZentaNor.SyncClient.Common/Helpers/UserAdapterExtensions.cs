/*
 * Returns the current user id when the adapter's operation result has one, otherwise null, so
 * callers check for null instead of HasResult.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.SyncClient.Common.Helpers
{
    public static class UserAdapterExtensions
    {
        public static string GetLoggedInUserId(this IUserAdapter userAdapter)
        {
            var operationResult = userAdapter.GetCurrentUserId();
            return operationResult.HasResult
                ? operationResult.Result
                : null;
        }
    }
}
