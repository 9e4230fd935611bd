/*
 * Builds circuit breaker activity records of any CircuitBreakerActivityBase subtype from whatever
 * description of an item is at hand: a push action, a sync item, a container, a push action info
 * or a bare relative path. Every route ends in the path-based Create, which splits the relative
 * path into Path and Name and sets user, time, type and file flag. The private overload then adds
 * the envelope, parent container and identifier values, and the sync item and push action
 * overloads set their own extra fields afterwards.
 */
using System;
using nsIO = System.IO;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions;

namespace ZentaNor.SyncClient.Common.DAL
{
    public static class CircuitBreakerActivitiesBuilder
    {
        /// <summary>
        /// Picks the richest source the push action carries: ItemSyncInfo first, then
        /// ItemNdContainer. Only when both are null does it fall back to the raw relative path,
        /// with an empty envelope id and identifier.
        /// </summary>
        public static T Create<T>(PushActionBase pushAction, DateTime activityDateTimeUtc, CircuitBreakerActivityType activityType) where T : CircuitBreakerActivityBase, new()
        {
            T circuitBreakerActivity;
            if (pushAction.ItemSyncInfo != null)
            {
                circuitBreakerActivity = Create<T>(pushAction.ItemSyncInfo, activityDateTimeUtc, activityType);
            }
            else if (pushAction.ItemNdContainer != null)
            {
                circuitBreakerActivity = Create<T>(pushAction.ItemNdContainer, activityDateTimeUtc, activityType);
            }
            else
            {
                circuitBreakerActivity = Create<T>(pushAction.ItemRelativePath, pushAction.UserId, string.Empty,
                    pushAction.ParentContainerEnvelopeId, string.Empty,
                    activityDateTimeUtc, activityType, pushAction.IsItemFile);
            }

            // Only renames record PreviousName; other action types leave it unset.
            if (pushAction.IsRename() && circuitBreakerActivity != null)
                circuitBreakerActivity.PreviousName = pushAction.ItemPreviousName;

            return circuitBreakerActivity;
        }

        public static T Create<T>(SyncItem activitySyncItem, DateTime activityDateTimeUtc,
            CircuitBreakerActivityType activityType) where T : CircuitBreakerActivityBase, new()
        {
            // A null sync item gives null rather than an activity, so callers must check the
            // result.
            if (activitySyncItem == null)
                return null;

            var circuitBreakerActivity = Create<T>(activitySyncItem.RelativePath, activitySyncItem.UserId,
                activitySyncItem.EnvelopeId, activitySyncItem.ParentContainerEnvelopeId,
                activitySyncItem.Identifier, activityDateTimeUtc, activityType, !activitySyncItem.IsContainer);

            // CircuitBreakerActivitiesAdapter.GetCircuitBreakerActivity matches a sync item by
            // this key first. If the key no longer matches, it falls back to the envelope and
            // parent container ids set by the private overload.
            if (circuitBreakerActivity != null)
                circuitBreakerActivity.SyncItemKey = activitySyncItem.Key;

            return circuitBreakerActivity;
        }

        private static T Create<T>(string activityRelativePath,
            string userId, string envelopeId, string parentContainerEnvelopeId,
            string identifier, DateTime activityDateTimeUtc,
            CircuitBreakerActivityType activityType, bool isFile) where T : CircuitBreakerActivityBase, new()
        {
            var circuitBreakerActivity = Create<T>(activityRelativePath, isFile, userId, activityDateTimeUtc, activityType);

            if (circuitBreakerActivity != null)
            {
                circuitBreakerActivity.EnvelopeId = envelopeId;
                circuitBreakerActivity.ParentContainerId = parentContainerEnvelopeId;
                circuitBreakerActivity.SyncItemIdentifier = identifier;
            }

            return circuitBreakerActivity;
        }

        public static T Create<T>(string activityRelativePath, bool isFile, string userId, DateTime activityDateTimeUtc,
            CircuitBreakerActivityType activityType) where T : CircuitBreakerActivityBase, new()
        {
            // For example, "Docs\Reports\a.txt" gives Path "Docs\Reports" and Name "a.txt". The
            // adapter's path lookup splits its argument the same way, so the two must stay in
            // step.
            var circuitBreakerActivity = new T
            {
                UserId = userId,
                Name = nsIO.Path.GetFileName(activityRelativePath),
                Path = nsIO.Path.GetDirectoryName(activityRelativePath),
                IsFile = isFile,
                OccurrenceDateTimeUtc = activityDateTimeUtc,
                Type = activityType
            };

            return circuitBreakerActivity;
        }
        
        public static T Create<T>(NdContainer activityNdContainer, DateTime activityDateTimeUtc,
            CircuitBreakerActivityType activityType) where T : CircuitBreakerActivityBase, new()
        {
            if (activityNdContainer == null)
                return null;

            // A container is always recorded as a folder (isFile false) and takes its path from
            // ContainerLocalPath.
            var circuitBreakerActivity = Create<T>(activityNdContainer.ContainerLocalPath, activityNdContainer.UserId,
                activityNdContainer.EnvelopeId, activityNdContainer.ParentContainerEnvelopeId,
                activityNdContainer.Identifier, activityDateTimeUtc, activityType, false);

            return circuitBreakerActivity;
        }

        public static T Create<T>(PushActionInfo pushActionInfo, DateTime activityDateTimeUtc,
            CircuitBreakerActivityType activityType) where T : CircuitBreakerActivityBase, new()
        {
            // A push action info supplies no sync item identifier, so an empty string is stored.
            var circuitBreakerActivity = Create<T>(pushActionInfo.ItemRelativePath,
                pushActionInfo.UserId, pushActionInfo.ItemEnvelopeId, pushActionInfo.ParentContainerEnvelopeId, string.Empty,
                activityDateTimeUtc, activityType, pushActionInfo.IsItemFile);

            return circuitBreakerActivity;
        }
    }
}
