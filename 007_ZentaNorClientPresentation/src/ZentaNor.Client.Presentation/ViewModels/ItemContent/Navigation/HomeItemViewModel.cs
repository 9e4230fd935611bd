/*
 * Defines the Home node of the navigation tree. It has a fixed Id, also exposed as the public
 * HomeItemId constant, a localized title and no icon. Its flags mark it as a virtual container for
 * documents and as a RenviDex virtual container.
 */
using System.Windows.Media.Imaging;
using ZentaNor.Client.Presentation.Annotations;
using ZentaNor.Client.Presentation.Properties;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation
{
    [UsedImplicitly]
    public class HomeItemViewModel : ItemViewModel
    {
        public const string HomeItemId = "Home";
        public HomeItemViewModel()
            : base(true)
        {
        }

        protected override BitmapSource CreateImage(bool smallIcon)
        {
            return null;
        }

        public override string Id
        {
            get
            {
                return HomeItemId;
            }
        }

        public override string Name
        {
            get { return Resources.HomeTitle; }
        }

        public override bool IsVirtualContainerForDocuments => true;

        public override bool IsRenviDexVirtualContainer => true;
    }
}
