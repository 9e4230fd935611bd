using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Rest.Contracts.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.LoadingStrategies
{
    /// <summary>
    /// ContainersOnly is 0, so it is the default mode.
    /// </summary>
    public enum LoadingMode
    {
        ContainersOnly,
        FullContent
    }

    /// <summary>
    /// Loading strategy for different views.
    /// </summary>
    public interface IContentLoadingStrategy<TResult>
    {
        /// <summary>
        /// Lets a caller test a strategy against an item before calling Load.
        /// </summary>
        bool CanProcess(ItemViewModel item);

        /// <summary>
        /// Loads items according to the strategy
        /// </summary>
        /// <param name="item">Item to load.</param>
        /// <param name="mode">Loading mode.</param>
        /// <param name="sortingInfo">Sorting info.</param>
        /// <param name="operationId">Related operation ID.</param>
        Task<OperationResult<List<TResult>>> Load(ItemViewModel item, LoadingMode mode, SortingInfo sortingInfo, string operationId);
    }
}
