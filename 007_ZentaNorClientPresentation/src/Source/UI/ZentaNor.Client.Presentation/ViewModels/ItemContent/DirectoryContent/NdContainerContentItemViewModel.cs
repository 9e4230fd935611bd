/*
 * Directory-content entry for a container that gets its context-menu and name view models after
 * construction through InitializeDependencies. Rename permission is read from the context menu's
 * rename item visibility.
 */
using ZentaNor.Client.Presentation.ViewModels.Renaming;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.DirectoryContent
{
    public class NdContainerContentItemViewModel : DirectoryContentItemViewModel
    {
        public virtual void InitializeDependencies(ContainerContextMenuViewModel containerContextMenuViewModel,
            ContainerNameViewModel containerNameViewModel)
        {
            ContainerContextMenuViewModel = containerContextMenuViewModel;
            EntryNameViewModel = containerNameViewModel;
        }

        /// <summary>
        /// Reads through ContainerContextMenuViewModel, so InitializeDependencies must run first;
        /// before that, the property is null and reading this throws.
        /// </summary>
        public bool IsRenameAllowed => ContainerContextMenuViewModel.IsRenameMenuItemVisible;
        public ContainerNameViewModel EntryNameViewModel { get; private set; }

        public ContainerContextMenuViewModel ContainerContextMenuViewModel { get; private set; }
    }
}
