/*
 * A node in a flat tree with parent and child links, expansion and selection state, and a lock
 * object for its children-expanded flag.
 */
using System.Collections.Generic;

namespace ZentaNor.Client.Presentation.ViewModels.FlatTree
{
    public interface IFlatTreeItemViewModel
    {
        object WasChildrenListExpandedLock { get; }

        bool WasChildrenListExpanded { get; set; }

        IFlatTreeItemViewModel ParentItem { get; }

        IEnumerable<IFlatTreeItemViewModel> ChildItems { get; }

        bool IsExpanded { get; set; }

        bool IsExpanderVisible { get; set; }

        bool IsSelected { get; set; }
    }
}
