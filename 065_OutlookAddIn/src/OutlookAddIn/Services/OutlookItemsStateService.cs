/*
 * Reads and writes Outlook item states through the collection provider, and removes them on a
 * background task that callers cannot await. From the moment RemoveOutlookItemState returns until
 * that task ends, the item's id is marked pending, and ShouldItemStateUpdateBeIgnored answers true
 * for it. The mark is cleared whether the removal succeeds or throws.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using ZentaNor.LorsaZa.Common.Interfaces;
using ZentaNor.LorsaZa.Common.Models.DbCollections;
using ZentaNor.LorsaZa.OutlookAddIn.Interfaces;
using IExceptionLogger = ZentaNor.Client.Common.Contracts.Interfaces.IExceptionLogger;

namespace ZentaNor.LorsaZa.OutlookAddIn
{
    /// <summary>
    /// Keeps the saved states of Outlook items in the LorsaZa application's store. A state removal that is not immediate
    /// waits a while, since Outlook still writes a closing item; until then its updates are ignored.
    /// </summary>
    public class OutlookItemsStateService : IOutlookItemsStateService
    {
        /// <summary>
        /// This delay applies only when doRemovalImmediately is false.
        /// </summary>
        private static readonly TimeSpan RemovalDelay = TimeSpan.FromSeconds(5);

        private readonly IOutlookItemsStateCollectionProvider _outlookItemsStateCollectionProvider;
        private readonly IExceptionLogger _exceptionLogger;
        /// <summary>
        /// Only the presence of a key is read; the stored value is always true.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, bool> _pendingRemovals = new ConcurrentDictionary<Guid, bool>();

        public OutlookItemsStateService(IOutlookItemsStateCollectionProvider outlookItemsStateCollectionProvider, IExceptionLogger exceptionLogger)
        {
            _outlookItemsStateCollectionProvider = outlookItemsStateCollectionProvider;
            _exceptionLogger = exceptionLogger;
        }

        public async Task AddOrUpdateOutlookItemStateAsync(OutlookItemState outlookItemState)
        {
            await _outlookItemsStateCollectionProvider.AddOrUpdateOutlookItemStateAsync(outlookItemState);
        }

        public async Task<OutlookItemState> GetItemStateAsync(Guid id)
        {
            return await _outlookItemsStateCollectionProvider.GetOutlookItemStateByIdAsync(id);
        }

        public void RemoveOutlookItemState(Guid id, bool doRemovalImmediately)
        {
            // The id is marked before the task starts, so an update check made right after this
            // call already sees it as pending.
            _pendingRemovals[id] = true;
            Task.Run(async () =>
            {
                try
                {
                    if (!doRemovalImmediately)
                    {
                        await Task.Delay(RemovalDelay);
                    }

                    await _outlookItemsStateCollectionProvider.RemoveOutlookItemStateAsync(id);
                }
                catch (Exception ex)
                {
                    // A failure is logged rather than rethrown, because nothing observes the task.
                    _exceptionLogger.Log(ex);
                }
                finally
                {
                    // The mark is cleared in finally, so a failed removal does not leave the
                    // item's updates ignored for good.
                    _pendingRemovals.TryRemove(id, out _);
                }
            });
        }

        public bool ShouldItemStateUpdateBeIgnored(Guid id)
        {
            return _pendingRemovals.ContainsKey(id);
        }
    }
}
