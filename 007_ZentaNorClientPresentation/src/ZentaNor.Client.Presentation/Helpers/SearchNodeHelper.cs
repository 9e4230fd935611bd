using System.Collections.Generic;
using System.Linq;

using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Models;

using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.ViewModels.ItemContent;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;

namespace ZentaNor.Client.Presentation.Helpers
{
    public class SearchNodeHelper : ISearchNodeHelper
    {
        private readonly ViewModelFactory viewModelFactory;

        public SearchNodeHelper(ViewModelFactory viewModelFactory)
        {
            this.viewModelFactory = viewModelFactory;
            SearchNodes = new List<SearchItemViewModel>();
        }

        /// <summary>
        ///     Represents the most recent created seach node
        /// </summary>
        public SearchItemViewModel LastSearchNode { get; set; }

        /// <summary>
        ///     Represents the list of all top levesearch nodes
        /// </summary>
        public List<SearchItemViewModel> SearchNodes { get; }

        public SearchItemViewModel GetOrCreateSearchNode()
        {
            return viewModelFactory.CreateSearchItemViewModel();
        }

        public void ProcessNewSearchNode(ItemViewModel searchContainer, SearchItemViewModel newSearchNode,
                                                        SearchContainerInfo searchContainerInfo)
        {
            newSearchNode.SearchContainerInfo = searchContainerInfo;

            //insert the created node into the parent search node line if it was a search container (update search with new search criteria)
            if (newSearchNode.Parent == null)
            {
                // When the container is itself a search node, the new node becomes its sibling
                // rather than its child. Either way it is inserted first.
                ItemViewModel parent = searchContainer is SearchItemViewModel ? searchContainer.Parent : searchContainer;
                newSearchNode.Parent = parent;
                parent.Children.Insert(0, newSearchNode);
            }

            // Runs before the node joins SearchNodes. The new node survives because it is the
            // directory passed, while earlier search nodes off its ancestor line are removed.
            UpdateSearchNodes(newSearchNode);
            LastSearchNode = newSearchNode;
            SearchNodes.Add(newSearchNode);
        }

        /// <summary>
        /// Keeps only the search nodes on directory's ancestor line, plus directory itself. A null
        /// directory removes all of them.
        /// </summary>
        public void UpdateSearchNodes(ItemViewModel directory)
        {
            List<SearchItemViewModel> currentSearchLines = directory?.GetParentLine().OfType<SearchItemViewModel>().ToList() ??
                                                           new List<SearchItemViewModel>();
            if (directory is SearchItemViewModel viewModel) currentSearchLines.Add(viewModel);

            //remove all previous search nodes
            List<SearchItemViewModel> nodesToRemove = SearchNodes.Except(currentSearchLines).ToList();
            foreach (SearchItemViewModel node in nodesToRemove)
            {
                node.IsExpanded = false;
                node.SelectParentOnRemove = false;
                node.RemoveFromParent();
                SearchNodes.Remove(node);
            }

            // LastSearchNode must not keep pointing at a detached node.
            if (nodesToRemove.Contains(LastSearchNode))
            {
                LastSearchNode = null;
            }

            //force tree to expand current dir, so we can see the result of the search
            directory.NullCheck(d => d.Parent.NullCheck(p => p.IsExpanded = true, false), false);
        }
    }
}
