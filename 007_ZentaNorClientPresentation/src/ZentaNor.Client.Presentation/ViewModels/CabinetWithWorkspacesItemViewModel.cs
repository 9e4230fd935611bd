/*
 * Represents a cabinet node whose children are a fixed set of three synthetic entries rather than
 * server content: recent workspaces, favorite workspaces and folders. These are built locally from
 * localized titles and returned as an already completed task. The node starts expanded, and its
 * display name and ToString both come from the model.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models;
using ZentaNor.Client.Common.Properties;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class CabinetWithWorkspacesItemViewModel : ItemViewModel
    {
        private const string STRING_REPRESENTATION = "Cabinet {0}";

        public CabinetWithWorkspacesItemViewModel(IUnityContainer conatiner, INdFileExplorerAdapter adapter, StorageItemInfo model, ItemViewModel parent)
            : base(conatiner, adapter, model, parent)
        {
            IsExpanded = true;
        }

        protected override Task<List<StorageItemInfo>> GetChildrenModels(bool includeNonContainerItems, string operationId)
        {
            var favoriteWorkspaces = new StorageItemInfo { Id = Resources.FavoriteWorkspacesTitle, ItemType = StorageItemType.DynamicFavoritetWorkspaces };
            var recentWorkspaces = new StorageItemInfo { Id = Resources.RecentWorkspacesTitle, ItemType = StorageItemType.DynamicRecentWorkspaces };
            var folders = new StorageItemInfo { Id = ZentaNor.Client.Presentation.Properties.Resources.FolderTitle, ItemType = StorageItemType.Folder };
            // The list order is recent, then favorites, then folders. No server call is made, so
            // this request does not wait on the adapter.
            var content = new List<StorageItemInfo> { recentWorkspaces, favoriteWorkspaces, folders };

            return Task.FromResult(content);
        }

        /// <summary>
        /// Overridden with an empty body so that whatever the base class does with the created
        /// child view models is skipped for these synthetic entries.
        /// </summary>
        protected override void OnChildrenSet(ref List<ItemViewModel> infos)
        {
        }

        protected override System.Windows.Media.Imaging.BitmapSource CreateImage(bool smallIcon)
        {
            return Tools.NdImageProvider.GetImage(StorageItemType.Cabinet, smallIcon);
        }

        public override string Name => Model.Name;

        public override string ToString()
        {
            return string.Format(STRING_REPRESENTATION, Name);
        }
    }
}
