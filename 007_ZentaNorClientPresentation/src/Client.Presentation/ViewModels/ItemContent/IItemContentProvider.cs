using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent
{
    /// <summary>
    /// Provides content for provided folder
    /// </summary>
    /// <typeparam name="TResutl">Type of item</typeparam>
    public interface IItemContentProvider<TResutl>
    {
        /// <summary>
        /// Retirieves only containers from provided folder
        /// </summary>
        Task<IEnumerable<TResutl>> GetContent(ItemViewModel item, bool sortByName, SortingInfo sortingInfo, IEnumerable<Common.Contracts.Models.StorageItemType> itemTypesToIgnore, string operationId, CancellationToken? token = null);
    }
}
