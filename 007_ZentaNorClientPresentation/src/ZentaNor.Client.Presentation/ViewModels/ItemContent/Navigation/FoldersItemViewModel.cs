/*
 * Provides the Folders node under a container, with the folder-list icon. The node is shown only
 * when the parent's model says the folders node is not hidden.
 */
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation
{
    public class FoldersItemViewModel : ItemViewModel
    {
        private const string StringRepresentation = "Folder {0}";

        public FoldersItemViewModel()
            : base(true)
        {
        }

        protected override BitmapSource CreateImage(bool smallIcon)
        {
            return NdImageProvider.GetImage(StorageItemType.FoldersList, smallIcon);
        }

        public override void Initialize(StorageItemInfo model, ItemViewModel parent)
        {
            base.Initialize(model, parent);
            // Visible only when the parent and its Model both exist and HideFoldersNode is false.
            // A null parent or model makes the comparison false, so the node is hidden.
            IsVisible = parent?.Model?.HideFoldersNode == false;
        }

        public override string Name
        {
            get
            {
                return Resources.FolderTitle;
            }
        }

        public override string Id
        {
            get
            {
                return "Folders";
            }
        }

        public override string ToString()
        {
            // Formats as "Folder " followed by the localized folder title.
            return string.Format(StringRepresentation, Name);
        }

        /// <summary>
        /// Builds grandparent Id, parent Id and "Folders" joined by '&gt;', for example
        /// "Repo&gt;Cab&gt;Folders".
        /// </summary>
        public override string AutomationId => Parent?.Parent?.Id + ">" + Parent?.Id + ">" + Id;

        public override bool IsRenviDexVirtualContainer => true;
    }
}
