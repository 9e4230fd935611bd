/*
 * Groups the recently edited, opened and added document nodes under one non-sortable parent. The
 * three children arrive through the constructor and are fixed there. Initialize only decides
 * whether this node becomes the tree's selected, populated directory.
 */
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Annotations;
using ZentaNor.Client.Presentation.Properties;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation
{
    [UsedImplicitly]
    public class RecentDocumentsItemViewModel : ItemViewModel
    {
        private const string ID = "RecentDocuments";
        public RecentDocumentsItemViewModel(RecentlyEditedItemViewModel recentlyEdited,
            RecentlyOpenedItemViewModel recentlyOpened,
            RecentlyAddedItemViewModel recentlyAdded)
            : base(false)
        {

            // Each child gets this node as Parent before being added, so the child-to-parent links
            // match the Children list.
            recentlyEdited.Parent = this;
            recentlyOpened.Parent = this;
            recentlyAdded.Parent = this;

            // Children is cleared first so the list holds exactly these three, in the order
            // edited, opened, added.
            Children.Clear();
            Children.Add(recentlyEdited);
            Children.Add(recentlyOpened);
            Children.Add(recentlyAdded);
        }

        public virtual void Initialize(BaseNavigationTreeViewModel treeViewModel, bool selectRecentDocs)
        {
            // When selectRecentDocs is false nothing changes. When it is true, the tree's
            // PopulatedDirectory is set before IsSelected.
            if (selectRecentDocs)
            {
                treeViewModel.PopulatedDirectory = this;
                IsSelected = true;
            }
        }

        protected override BitmapSource CreateImage(bool smallIcon)
        {
            return null;
        }

        public override string Name
        {
            get { return Resources.RecentDocumentsTitle; }
        }

        public override string Id
        {
            get
            {
                return ID;
            }
        }

        public override bool IsChildItemsSortable { get { return false; } }

        public override bool HasOnlyStaticChildren => true;

        public override bool IsRenviDexVirtualContainer => true;

        public override bool IsVirtualContainerForDocuments => true;
    }
}
