/*
 * Builds the flat list of entries for a container item from two sets of injected loading
 * strategies. Plain storage-item strategies run first, then recent-location strategies, whose
 * entries are marked to show their location path. Each strategy that accepts the item is awaited
 * in turn. Failed or empty results are skipped, ignored item types are filtered out, and the
 * remaining items are wrapped through ViewModelFactory. When the token is cancelled, loading stops
 * early and the finally block throws, so no partial list is returned.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.LoadingStrategies;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.DirectoryContent
{
	public class DirectoryContentProvider : IItemContentProvider<DirectoryContentItemViewModel>
	{
		private readonly ViewModelFactory viewModelFactory;
		private readonly IEnumerable<IContentLoadingStrategy<StorageItemInfo>> loadingStrategies;
		private readonly IEnumerable<IContentLoadingStrategy<RecentLocationStorageInfo>> recentItemsLoadingStrategies;

		public DirectoryContentProvider(IEnumerable<IContentLoadingStrategy<StorageItemInfo>> loadingStrategies,
			IEnumerable<IContentLoadingStrategy<RecentLocationStorageInfo>> recentItemsLoadingStrategies,
			ViewModelFactory viewModelFactory)
		{
			this.loadingStrategies = loadingStrategies;
			this.viewModelFactory = viewModelFactory;
			this.recentItemsLoadingStrategies = recentItemsLoadingStrategies;
		}

		public async Task<IEnumerable<DirectoryContentItemViewModel>> GetContent(ItemViewModel item,
			bool sortByName,
			SortingInfo sortingInfo,
			IEnumerable<StorageItemType> itemTypesToIgnore, string operationId,
			CancellationToken? token = null)
		{
			try
			{
				var result = new List<DirectoryContentItemViewModel>();
				// The list is copied so that adding Folder never changes the caller's collection.
				// A null argument means nothing is ignored.
				var typesToIgnoreClone = itemTypesToIgnore?.ToList() ?? new List<StorageItemType>();
				if (item.Model?.HideFoldersNode == true) typesToIgnoreClone.Add(StorageItemType.Folder);

				// Cancellation is checked before each strategy, so once it is requested no later
				// strategy runs. A null token never stops the loop.
				foreach (var strategy in loadingStrategies
					.Where(strategy => strategy.CanProcess(item))
					.TakeWhile(a => !token?.IsCancellationRequested ?? true))
				{
					var loadingResult = await strategy.Load(item, LoadingMode.FullContent, sortingInfo, operationId)
						.ConfigureAwait(false);
					// A failed or null result is skipped without error, and the remaining
					// strategies still contribute.
					if (!loadingResult.IsSuccessful || loadingResult.Result == null) continue;
					result.AddRange(
						loadingResult.Result.TakeWhile(a => !token?.IsCancellationRequested ?? true)
							.Where(info => typesToIgnoreClone.All(type => type != info.ItemType))
							.Select(viewModelFactory.CreateDirectoryContentItem));
				}

				// This loop runs after all plain strategies, so recent entries follow them unless
				// the list is sorted below.
				foreach (var strategy in recentItemsLoadingStrategies
					.Where(strategy => strategy.CanProcess(item))
					.TakeWhile(a => !token?.IsCancellationRequested ?? true))
				{
					var loadingResult = await strategy.Load(item, LoadingMode.FullContent, sortingInfo, operationId)
						.ConfigureAwait(false);
					if (!loadingResult.IsSuccessful || loadingResult.Result == null) continue;
					result.AddRange(
						loadingResult.Result.TakeWhile(a => !token?.IsCancellationRequested ?? true)
							.Where(info => typesToIgnoreClone.All(type => type != info.StorageItemInfo.ItemType))
							.Select(info =>
							{
								var child = viewModelFactory.CreateDirectoryContentItem(info.StorageItemInfo);
								// These three settings feed LocationPath and ToolTipText on the
								// entry.
								child.ShowLocationPath = true;
								child.ServerPath = info.Path;
								child.ShowRepositoryInPath = info.ShowRepositoryInPath;
								return child;
							}));
				}

				// Sorting happens only when it is requested and the item allows it. Otherwise
				// strategy order is kept. OrderBy is stable, so entries with equal names keep
				// their loaded order.
				if (sortByName && item.IsChildItemsSortable)
				{
					result = result.OrderBy(t => t.Name).ToList();
				}

				return result;
			}
			finally
			{
				// This also runs after a normal return. If cancellation was requested, it throws
				// OperationCanceledException instead of returning the list.
				token?.ThrowIfCancellationRequested();
			}
		}
	}
}
