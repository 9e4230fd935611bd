/*
 * Base for container nodes that offer a context menu and renaming. The rename and context-menu
 * view models are not passed to the constructor and must be supplied through
 * InitializeDependencies. Until then, IsRenameAllowed reports false.
 */
using ZentaNor.Client.Presentation.ViewModels.Renaming;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation
{
    public abstract class NdContainerItemViewModel : ItemViewModel
    {
        protected NdContainerItemViewModel(bool lazyLoadChildren)
            : base(lazyLoadChildren)
        { }

        /// <summary>
        /// Can be called again, and each call replaces both view models.
        /// </summary>
        public void InitializeDependencies(ContainerContextMenuViewModel containerContextMenuViewModel, ContainerNameViewModel containerNameViewModel)
        {
            ContainerContextMenuViewModel = containerContextMenuViewModel;
            EntryNameViewModel = containerNameViewModel;
        }

        public override bool IsContextMenuAvailable => true;

        /// <summary>
        /// Rename is allowed only when the context menu view model is set and shows its rename
        /// item; otherwise the value is false.
        /// </summary>
        public bool IsRenameAllowed => ContainerContextMenuViewModel?.IsRenameMenuItemVisible ?? false;

        public ContainerNameViewModel EntryNameViewModel { get; private set; }
        public ContainerContextMenuViewModel ContainerContextMenuViewModel { get; private set; }
    }
}
