/*
 * Provides a tree node listing recently used locations suggested for an email address. Initialize
 * must run before any content request, since it creates the lazy loader and records the address
 * and whether to select the top item. The first GetDirectoryContent call creates one task around
 * that loader and keeps returning it. Loading turns each result into a child view model with its
 * server path, and can make the first remaining child the tree's populated and selected item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models;
using Resources = ZentaNor.Client.Presentation.Properties.Resources;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class SuggestiveRecentLocationsViewModel : ItemViewModel
    {
        public const string ID = "SuggestiveRecentLocationsItemViewModel";
        private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
        private readonly ITaskFactoryHelper taskFactoryHelper;
        private Lazy<List<ItemViewModel>> suggestiveRecentLocations;
        private Task<List<ItemViewModel>> suggestiveRecentLocationsTask;
        private BaseNavigationTreeViewModel treeViewModel;
        private string emailAddressForSuggestion;
        private bool selectTopItem;

        public SuggestiveRecentLocationsViewModel(IUnityContainer unityContainer, INdFileExplorerAdapter ndFileExplorereAdapter, ITaskFactoryHelper taskFactoryHelper, BaseNavigationTreeViewModel treeViewModel)
            : base(unityContainer, ndFileExplorereAdapter, null, null, true)
        {
            this.ndFileExplorerAdapter = ndFileExplorereAdapter;
            this.taskFactoryHelper = taskFactoryHelper;
            this.treeViewModel = treeViewModel;
        }

        public void Initialize(string emailAddressForSuggestion, bool selectTopItem)
        {
            // Calling Initialize again replaces the loader, but a task already stored in
            // suggestiveRecentLocationsTask is still the one returned.
            suggestiveRecentLocations = new Lazy<List<ItemViewModel>>(LoadSuggestiveRecentLocations);
            this.selectTopItem = selectTopItem;
            this.emailAddressForSuggestion = emailAddressForSuggestion;

            IsExpanded = selectTopItem;
        }

        private List<ItemViewModel> LoadSuggestiveRecentLocations()
        {
            var result = ndFileExplorerAdapter.GetSuggestiveRecentLocationsForEmailAddress(emailAddressForSuggestion);
            if (result.HasResult)
            {
                foreach (var item in result.Result.Select(item =>
                    {
                        var itemViewModel = ViewModelFactory.Create(item.StorageItemInfo, this);
                        itemViewModel.ServerPath = item.Path;

                        return itemViewModel;
                    }))
                {
                    Children.Add(item);
                }

                // Drops the entry at index 0 after appending. For example, if Children held one
                // entry before and two suggestions arrive, only the two suggestions remain.
                Children.RemoveAt(0);

                if (selectTopItem)
                {
                    // Falls back to this node itself when no children remain, so some item is
                    // always selected.
                    var parentItemOfSuggestiveRecentLocations = Children.FirstOrDefault() ?? this;

                    treeViewModel.PopulatedDirectory = parentItemOfSuggestiveRecentLocations;
                    parentItemOfSuggestiveRecentLocations.IsSelected = true;
                }
            }

            // Returns a copy of Children whether or not the adapter call succeeded.
            return Children.ToList();
        }

        public override Task<List<ItemViewModel>> GetDirectoryContent(bool includeNonContainerItems, bool skipChildren = false, bool order = true, string operationId = null)
        {
            if (suggestiveRecentLocationsTask == null)
            {
                // If the lazy value is already built, it is wrapped in a completed task; otherwise
                // it is built on a background task.
                suggestiveRecentLocationsTask = suggestiveRecentLocations.IsValueCreated ?
                    Task.FromResult(suggestiveRecentLocations.Value) :
                    taskFactoryHelper.StartNew(() => suggestiveRecentLocations.Value);
            }

            return suggestiveRecentLocationsTask;
        }

        protected override Task<List<StorageItemInfo>> GetChildrenModels(bool includeNonContainerItems, string operationId)
        {
            throw new NotSupportedException();
        }

        protected override System.Windows.Media.Imaging.BitmapSource CreateImage(bool smallIcon)
        {
            return null;
        }

        public override string Name => string.Format(Resources.SuggestiveRecentLocationsItemName, emailAddressForSuggestion);
        public override string Id => ID;
    }
}
