/*
 * Represents the recently edited documents node, with a fixed Id, a localized title and no image.
 * It reports static, unsorted children, starts with its expander hidden and counts as a virtual
 * container for documents.
 */
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Annotations;
using ZentaNor.Client.Presentation.Properties;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation
{
    [UsedImplicitly]
    public class RecentlyEditedItemViewModel : ItemViewModel
    {
        private const string ID = "RecentlyEditedDocuments";

        public RecentlyEditedItemViewModel()
            : base(true)
        {
            // Hidden here in the constructor, so the node appears without an expander from its
            // first display.
            IsExpanderVisible = false;
        }

        protected override BitmapSource CreateImage(bool smallIcon)
        {
            return null;
        }

        public override string Id
        {
            get
            {
                return ID;
            }
        }

        public override string Name
        {
            get { return Resources.RecentlyEditedTitle; }
        }

        public override bool IsChildItemsSortable { get { return false; } }

        public override bool HasOnlyStaticChildren => true;

        public override bool IsRenviDexVirtualContainer => true;

        public override bool IsVirtualContainerForDocuments => true;
    }
}
