/*
 * Represents the recently opened documents node, with a fixed Id and localized title but no image.
 * Its expander starts hidden and its children are static and unsorted. It counts as a virtual
 * container for documents.
 */
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Annotations;
using ZentaNor.Client.Presentation.Properties;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation
{
    [UsedImplicitly]
    public class RecentlyOpenedItemViewModel : ItemViewModel
    {
        private const string ID = "RecentlyOpenedDocuments";

        public RecentlyOpenedItemViewModel()
            : base(true)
        {
            // Set during construction, so no expander is shown before any other code runs.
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
            get { return Resources.RecentlyOpenedTitle; }
        }

        public override bool IsChildItemsSortable { get { return false; } }

        public override bool HasOnlyStaticChildren => true;

        public override bool IsRenviDexVirtualContainer => true;

        public override bool IsVirtualContainerForDocuments => true;
    }
}
