/*
 * Lists recent locations once and caches them. The first GetDirectoryContent call runs the adapter
 * fetch on a background task. The fetched list is built lazily: each location becomes a child view
 * model tagged with its server path. Later calls return the cached list at once. When asked, and
 * only if the tree has no highlighted directory yet, the first location is made the populated
 * directory and selected.
 */
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace ZentaNor.Client.Presentation.ViewModels
{
	public class RecentLocationsItemViewModel : ItemViewModel
	{
		private const string ID = "RecentLocationsItemViewModel";

		private readonly INdFileExplorerAdapter adapter;
		private readonly ITaskFactoryHelper taskFactoryHelper;
		/// <summary>
		/// Holds the result of GetRecentLocations, computed on first access only, so the adapter is
		/// queried once per instance.
		/// </summary>
		private readonly Lazy<List<ItemViewModel>> recentLocations;
		private readonly BaseNavigationTreeViewModel treeViewModel;
		/// <summary>
		/// Chooses both whether the node starts expanded and whether the first fetched location
		/// gets auto-selected.
		/// </summary>
		private readonly bool selectTopItem;

		public RecentLocationsItemViewModel(IUnityContainer container,
											INdFileExplorerAdapter adapter,
											ITaskFactoryHelper taskFactoryHelper,
											BaseNavigationTreeViewModel treeViewModel,
											bool selectTopItem) : base(container, adapter, null, null)
		{
			this.adapter = adapter;
			this.taskFactoryHelper = taskFactoryHelper;
			this.treeViewModel = treeViewModel;
			recentLocations = new Lazy<List<ItemViewModel>>(GetRecentLocations);
			// The node starts expanded exactly when the top item is meant to be selected.
			IsExpanded = selectTopItem;
			this.selectTopItem = selectTopItem;
		}

		private List<ItemViewModel> GetRecentLocations()
		{
			var operationResult = adapter.GetRecentLocations();
			// A failed call or a null result leaves Children untouched, but the current Children
			// is still returned below.
			if (operationResult.IsSuccessful && operationResult.Result != null)
			{
				operationResult.Result.Select(item =>
				{
					// Each child is built by the factory with this node as parent, and its
					// ServerPath is copied from the location entry.
					var itemViewModel = ViewModelFactory.Create(item.StorageItemInfo, this);
					itemViewModel.ServerPath = item.Path;
					return itemViewModel;
				}).ToList().ForEach(Children.Add);

				// Drops the entry that was at index 0 before the new items were appended. With one
				// prior entry and three locations, the four-item list shrinks to just the three
				// locations.
				Children.RemoveAt(0);

				// The auto-selection runs only if nothing is highlighted in the tree yet, so an
				// existing user highlight is kept.
				if (treeViewModel.HighlightedDirectory == null && selectTopItem)
				{
					treeViewModel.PopulatedDirectory = Children.FirstOrDefault();

					Children.FirstOrDefault().NullCheck(item => item.IsSelected = true);
				}
			}
			return Children.ToList();
		}

		public override Task<List<ItemViewModel>> GetDirectoryContent(bool includeNonContainerItems,
																		bool skipChildren = false,
																		bool order = true,
																		string operationId = null)
		{
			// IsValueCreated tells whether the fetch has happened. If not, the Lazy is forced on
			// the helper's task; if so, the cached list is wrapped in a completed task.
			if (!recentLocations.IsValueCreated)
			{
				return taskFactoryHelper.StartNew(() => recentLocations.Value);
			}

			return Task.FromResult(recentLocations.Value);
		}

		protected override Task<List<StorageItemInfo>> GetChildrenModels(bool includeNonContainerItems, string operationId)
		{
			// Content comes from the recent-locations fetch instead, so this override throws
			// NotSupportedException on any call.
			throw new NotSupportedException();
		}

		protected override BitmapSource CreateImage(bool smallIcon)
		{
			return null;
		}

		public override string Name
		{
			get { return Resources.RecentLocations; }
		}

		public override string Id
		{
			get { return ID; }
		}
	}
}
