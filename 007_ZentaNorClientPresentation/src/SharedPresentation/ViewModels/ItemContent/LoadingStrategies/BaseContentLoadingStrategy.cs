/*
 * Loads the child content shown under a navigation item, using one strategy class per item type.
 * Callers go through Load, which checks the item with CanProcess and then hands off to the
 * subclass's InternalLoad. The class also gives subclasses shared helpers for the loading mode,
 * the e-mail extension check and paging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.LoadingStrategies
{
    public abstract class BaseContentLoadingStrategy<TResult> : IContentLoadingStrategy<TResult>
    {
        /// <summary>
        /// Page size used by subclasses for full-content loads.
        /// </summary>
        protected const int DEFAULT_MAX_COUNT = 20;

        /// <summary>
        /// Extensions that count as e-mail for CheckEmailAttributesShouldBeLoaded.
        /// </summary>
        private readonly List<string> emailExtensions = new List<string>
        {
            "msg",
            "eml"
        };

        public abstract bool CanProcess(ItemViewModel item);

        protected abstract Task<OperationResult<List<TResult>>> InternalLoad(ItemViewModel item, LoadingMode mode,
            SortingInfo sortingInfo, string operationId);

        public Task<OperationResult<List<TResult>>> Load(ItemViewModel item, LoadingMode mode, SortingInfo sortingInfo, string operationId)
        {
            // The type check runs synchronously, so a mismatched or null item throws straight to
            // the caller instead of returning a faulted task.
            if (!CanProcess(item))
            {
                throw new ArgumentException($"{GetType().Name} can't load content of {item?.GetType().Name}", nameof(item));
            }
            return InternalLoad(item, mode, sortingInfo, operationId);
        }

        protected bool IsFullContentLoadingMode(LoadingMode loadingMode) => loadingMode == LoadingMode.FullContent;

        /// <summary>
        /// A blank filter means every type is allowed, so the result is true. Otherwise the filter
        /// is split on commas and matched without regard to case. For example, "docx,MSG" gives
        /// true and "pdf" gives false. Entries are not trimmed, so " msg" does not match.
        /// </summary>
        protected bool CheckEmailAttributesShouldBeLoaded(string documentTypeFilter)
        {
            if (string.IsNullOrWhiteSpace(documentTypeFilter))
            {
                return true;
            }
            return documentTypeFilter.Split(',').Intersect(emailExtensions, StringComparer.OrdinalIgnoreCase).Any();
        }

        /// <summary>
        /// With no skip token there is never another page. With a token, a short page ends paging
        /// and a null list keeps it going. For example, if 20 items were requested and 20 came back
        /// with a token, the result is true; if 12 came back, it is false.
        /// </summary>
        protected virtual bool HasMoreResults(int requestedCount, IEnumerable<TResult> receivedItems, string skipToken)
        {
            if (string.IsNullOrEmpty(skipToken))
            {
                return false;
            }
            return !(receivedItems != null && receivedItems.Count() < requestedCount);
        }
    }
}
