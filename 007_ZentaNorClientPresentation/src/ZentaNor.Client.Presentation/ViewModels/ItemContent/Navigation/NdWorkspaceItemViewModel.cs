/*
 * Shows a workspace node with the workspace icon and the name from its FileNameInfo model. It
 * always accepts drops and search within it. WorkspacesViewType is a plain settable value that
 * raises no notification.
 */
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Annotations;
using ZentaNor.Client.Presentation.Tools;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation
{
    [UsedImplicitly]
    public class NdWorkspaceItemViewModel : NdContainerItemViewModel
    {
        public NdWorkspaceItemViewModel()
            : base(true)
        {
        }

        public WorkspacesViewTypes WorkspacesViewType { get; set; }

        protected override BitmapSource CreateImage(bool smallIcon)
        {
            return NdImageProvider.GetImage(StorageItemType.Workspace, smallIcon);
        }

        public override string Name
        {
            get
            {
                // Model must be a FileNameInfo, or this cast throws.
                return ((FileNameInfo)Model).Name;
            }
        }

        public override bool AllowDrop { get { return true; } }

        public override bool AllowSearchWithinContainer { get { return true; } }
    }
}
