using NLog;
using ZentaNor.LDService.Common;
using ZentaNor.Rest.Client;
using ZentaNor.Rest.Client.DTO;

namespace ZentaNor.LDService.SyncService.Infrastructure.Extensions
{
    public static class OperationResultExtensions
    {
        /// <summary>
        /// The result of a successful call; a failed call is logged for its cabinet and document, then thrown.
        /// </summary>
        public static T ToResultOrExceptionWithLog<T>(this OperationResult<T> result, ILogger logger, string cabinetId = null, string documentId = null,
            string message = null)
        {
            if (!result.IsSuccessful)
            {
                logger.Log(cabinetId, documentId, LogLevel.Warn, null, string.IsNullOrEmpty(message) ? result.ToString() : $"{message} {result}");
            }

            return result.ToResultOrException();
        }

        /// <summary>
        /// A sync search page is the last one when it names no next page after the server modification number it started from.
        /// </summary>
        public static bool IsSynchronizationFinished(this NdDocSyncItemsList changes, long serverMod, out long lastSyncDocModNum)
        {
            lastSyncDocModNum = changes.GetNext();
            return lastSyncDocModNum == NdDocSyncItemsList.INVALID_NEXT || lastSyncDocModNum <= serverMod;
        }
    }
}
