/*
 * Holds favorite workspaces, reloads its children every time it is expanded and keeps its expander
 * when empty. Each time children are set, it puts an add-favorite entry from the factory at the
 * top, unless the list holds an inline error item.
 */
using System.Linq;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Properties;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation
{
    public class FavoriteWorkspacesItemViewModel : ItemViewModel
    {
        private readonly ViewModelFactory viewModelFactory;
        public FavoriteWorkspacesItemViewModel(ViewModelFactory viewModelFactory)
            : base(true)
        {
            this.viewModelFactory = viewModelFactory;
        }

        public override string Id => "FavoriteWorkspaces";

        public override string Name => Resources.FavoriteWorkspacesTitle;

        public override bool ReloadOnExpand => true;

        public override bool HideExpanderIfEmpty => false;

        protected override void OnChildrenSet(ref System.Collections.Generic.List<ItemViewModel> infos)
        {
            base.OnChildrenSet(ref infos);
            // For a null list the whole test is false and nothing is inserted. For [A, B] with no
            // IInlineErrorItem the result is [Add, A, B]. If an error item is present, the add
            // entry is left out.
            if (!infos?.Any(item => item is IInlineErrorItem) == true)
            {
                infos?.Insert(0, viewModelFactory.CreateAddFavoriteWorkspaceItemViewModel(this));
            }
        }

        protected override BitmapSource CreateImage(bool smallIcon) =>
            Tools.NdImageProvider.GetImage(StorageItemType.Workspace, smallIcon);

        /// <summary>
        /// With grandparent Id "Root" and parent Id "Ws" this yields
        /// "Root&gt;Ws&gt;FavoriteWorkspaces"; a missing parent leaves empty segments, as in
        /// "&gt;&gt;FavoriteWorkspaces".
        /// </summary>
        public override string AutomationId => Parent?.Parent?.Id + ">" + Parent?.Id + ">" + Id;

        public override bool IsRenviDexVirtualContainer => true;
    }
}
