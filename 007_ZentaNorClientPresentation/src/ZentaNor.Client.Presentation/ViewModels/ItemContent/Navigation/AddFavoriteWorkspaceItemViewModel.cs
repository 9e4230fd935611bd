/*
 * Supplies a tree entry for adding a favorite workspace. It shows the workspace icon in italics
 * and reports itself as no container. It gets its parent and model only through Initialize, which
 * must run before Parent or Model are read.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation
{
    public class AddFavoriteWorkspaceItemViewModel : ItemViewModel
    {
        public AddFavoriteWorkspaceItemViewModel()
            : base(false)
        {
        }

        public virtual void Initialize(ItemViewModel parent)
        {
            Parent = parent;

            // The model's Id is the same localized AddFavoriteWorkspace text that Name returns,
            // and its ItemType is SourceContent rather than Workspace; only the icon uses the
            // Workspace type.
            Model = new StorageItemInfo
            {
                Id = Resources.AddFavoriteWorkspace,
                ItemType = StorageItemType.SourceContent
            };
        }

        public override FontStyle ItemFontStyle => FontStyles.Italic;

        public override string Name => Resources.AddFavoriteWorkspace;

        protected override BitmapSource CreateImage(bool smallIcon)
        {
            return NdImageProvider.GetImage(StorageItemType.Workspace, smallIcon);
        }

        public override bool IsContainer => false;

        public override bool IsRenviDexVirtualContainer => true;
    }
}
