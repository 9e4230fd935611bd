/*
 * A placeholder tree node that stands for the action of adding a favorite workspace rather than
 * for stored content. It is built around a synthetic StorageItemInfo whose Id is the localized
 * label, shows that label in italics with the workspace icon, and reports itself as a
 * non-container.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class AddFavoriteWorkspaceItemViewModel : ItemViewModel
    {
        public AddFavoriteWorkspaceItemViewModel(IUnityContainer conatiner, INdFileExplorerAdapter adapter, ItemViewModel parent) 
            : base(conatiner, adapter, new StorageItemInfo { Id = Resources.AddFavoriteWorkspace, ItemType = StorageItemType.DynamicFavoritetWorkspaces }, parent, false)
        {
        }

        public override System.Windows.FontStyle ItemFontStyle => System.Windows.FontStyles.Italic;

        public override string Name => Resources.AddFavoriteWorkspace;

        protected override Task<List<StorageItemInfo>> GetChildrenModels(bool includeNonContainerItems, string operationId)
        {
            // This node has no children to load, so requesting them throws instead of returning an
            // empty list.
            throw new System.NotSupportedException();
        }

        protected override System.Windows.Media.Imaging.BitmapSource CreateImage(bool smallIcon)
        {
            return NdImageProvider.GetImage(StorageItemType.Workspace, smallIcon);
        }

        public override bool IsContainer => false;
    }
}
