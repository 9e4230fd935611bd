/*
 * Lists recent workspaces under a node that reloads on every expand and keeps its expander when
 * empty. The node shows the workspace icon and reports its children as not sortable.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Properties;
using ZentaNor.Client.Presentation.Annotations;
using ZentaNor.Client.Presentation.Tools;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation
{
    [UsedImplicitly]
    public class RecentWorkspacesItemViewModel : ItemViewModel
    {
        public RecentWorkspacesItemViewModel()
            : base(true)
        {
        }

        /// <summary>
        /// Empty and without a base call, so the base handling of a newly set child list is skipped
        /// for this node.
        /// </summary>
        protected override void OnChildrenSet(ref List<ItemViewModel> infos)
        {
        }

        protected override BitmapSource CreateImage(bool smallIcon)
        {
            return NdImageProvider.GetImage(StorageItemType.Workspace, smallIcon);
        }

        public override string Id
        {
            get
            {
                return "RecentWorkspaces";
            }
        }

        public override string Name
        {
            get { return Resources.RecentWorkspacesTitle; }
        }

        public override bool IsChildItemsSortable { get { return false; } }

        public override bool ReloadOnExpand => true;

        public override bool HideExpanderIfEmpty => false;

        /// <summary>
        /// Gives grandparent Id, parent Id and "RecentWorkspaces" joined by '&gt;', for example
        /// "Root&gt;Home&gt;RecentWorkspaces".
        /// </summary>
        public override string AutomationId => Parent?.Parent?.Id + ">" + Parent?.Id + ">" + Id;

        public override bool IsRenviDexVirtualContainer => true;
    }
}
