/*
 * Presents the fixed collaboration spaces node. Its Id, its name (from resources) and its icon
 * type are constant and do not depend on Model. It is marked as a virtual container.
 */
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.Properties;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation
{
    public class CollaborationSpacesItemViewModel : NdContainerItemViewModel
    {
        /// <summary>
        /// Public so other code can find this node by Id; the Id property returns this value.
        /// </summary>
        public const string ID = "CollaborationSpaces";

        public CollaborationSpacesItemViewModel()
            : base(true) { }

        protected override BitmapSource CreateImage(bool smallIcon)
        {
            return NdImageProvider.GetImage(StorageItemType.CollaborationSpaces, smallIcon);
        }

        public override string Name => Resources.CollaborationSpacesTitle;

        public override string Id => ID;

        /// <summary>
        /// Segments are grandparent Id, parent Id and a fixed tail joined by '&gt;'. A missing
        /// parent or grandparent leaves its segment empty, so a node with no parent gives
        /// "&gt;&gt;CollaborationSpaces".
        /// </summary>
        public override string AutomationId => $"{this.Parent?.Parent?.Id}>{this.Parent?.Id}>CollaborationSpaces";

        public override bool IsRenviDexVirtualContainer => true;
    }
}
