/*
 * Derives circuit-breaker metadata from push actions: the activity timestamp, the activity type
 * and the sync status of a finished action. The timestamp and type methods each accept either a
 * push action or a push action info, reduce it to an action type and relative path, and share one
 * private mapping. Timestamps for actions other than deletes are read from the file on disk
 * through the path and file-info helpers. Unsupported action types throw NotSupportedException.
 */
using System;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class CircuitBreakerMetadataProvider : ICircuitBreakerMetadataProvider
    {
        private readonly IPathHelper pathHelper;
        private readonly IFileInfoHelper fileInfoHelper;

        public CircuitBreakerMetadataProvider(IPathHelper pathHelper, 
            IFileInfoHelper fileInfoHelper)
        {
            this.pathHelper = pathHelper;
            this.fileInfoHelper = fileInfoHelper;
        }

        public DateTime GetActivityDateTimeUtc(PushActionBase pushAction)
        {
            return GetActivityDateTimeUtc(pushAction.Type, pushAction.ItemRelativePath);
        }

        public DateTime GetActivityDateTimeUtc(PushActionInfo pushActionInfo)
        {
            return GetActivityDateTimeUtc(pushActionInfo.ActionType, pushActionInfo.ItemRelativePath);
        }

        private DateTime GetActivityDateTimeUtc(PushActionType actionType, String itemRelativePath)
        {
            // Deletes are checked before the path is resolved, so they take the current time and
            // never read the file system.
            if (actionType.IsDelete())
            {
                return DateTime.UtcNow;
            }

            var itemFullPath = pathHelper.GetFileSystemFullPath(itemRelativePath);

            switch (actionType)
            {
                case PushActionType.Create:
                    // Creations are timed by the file's creation time, and updates and renames by
                    // its last write time, both in UTC.
                    return fileInfoHelper.GetCreationTimeUtc(itemFullPath);

                case PushActionType.Update:
                case PushActionType.Rename:
                    return fileInfoHelper.GetLastWriteTimeUtc(itemFullPath);

                default:
                    throw new NotSupportedException($"The specified push action type {actionType} is not supported.");
            }
        }

        public CircuitBreakerActivityType GetCircuitBreakerActivityType(PushActionBase pushAction)
        {
            return GetCircuitBreakerActivityType(pushAction.Type);
        }

        public CircuitBreakerActivityType GetCircuitBreakerActivityType(PushActionInfo pushActionInfo)
        {
            return GetCircuitBreakerActivityType(pushActionInfo.ActionType);
        }

        private static CircuitBreakerActivityType GetCircuitBreakerActivityType(PushActionType pushActionType)
        {
            // IsDelete is tested first, so every delete-like type maps to Delete before the switch
            // runs. Any type outside the listed cases throws.
            if (pushActionType.IsDelete())
            {
                return CircuitBreakerActivityType.Delete;
            }

            switch (pushActionType)
            {
                case PushActionType.Create:
                    return CircuitBreakerActivityType.Create;

                case PushActionType.Update:
                    return CircuitBreakerActivityType.Update;

                case PushActionType.Rename:
                    return CircuitBreakerActivityType.Rename;

                default:
                    throw new NotSupportedException($"Specified push action type {pushActionType} is not supported");
            }
        }

        public CircuitBreakerSyncStatus? GetCircuitBreakerSyncStatus(PushActionResult pushActionResult)
        {
            // Skipped takes precedence over every other flag and yields no status.
            if (pushActionResult.WasSkipped)
            {
                return null;
            }

            // An action that was executed on the web gets a success or failure status according to
            // its outcome.
            if (pushActionResult.WasExecutedOnWeb)
            {
                return pushActionResult.WasSuccessfullyExecuted
                    ? CircuitBreakerSyncStatus.SuccessfullySynced
                    : CircuitBreakerSyncStatus.SyncedUnsuccessfully;
            }

            // An action neither sent to the web nor successful yields no status. One that was not
            // sent to the web but is marked successful falls through to RejectedByClient.
            if (!pushActionResult.WasSuccessfullyExecuted)
            {
                return null;
            }

            return CircuitBreakerSyncStatus.RejectedByClient;
        }
    }
}
