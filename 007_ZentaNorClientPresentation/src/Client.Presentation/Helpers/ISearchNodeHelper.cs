/*
 * Contract for keeping the search nodes shown in navigation. It holds the node list and the most
 * recent node, and lets callers get or create a node before registering it against a search
 * container.
 */
using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;

namespace ZentaNor.Client.Presentation.Helpers
{
    public interface ISearchNodeHelper
    {
        SearchItemViewModel LastSearchNode { get; set; }
        List<SearchItemViewModel> SearchNodes { get; }
        SearchItemViewModel GetOrCreateSearchNode();
        void ProcessNewSearchNode(ItemViewModel searchContainer, SearchItemViewModel newSearchNode, SearchContainerInfo searchContainerInfo);
        void UpdateSearchNodes(ItemViewModel directory);
    }
}
