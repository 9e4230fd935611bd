/*
 * Serves as the common base for cabinet nodes in the folder tree. It always draws the cabinet
 * image. It adds an Initialize overload that attaches the node to its parent and then takes Id and
 * Name from an NdCabinetInfo. Subclasses supply GetContent to decide which children a cabinet
 * shows.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.ViewModels.Factories;
using System.Windows.Media.Imaging;

namespace ZentaNor.SyncClient.ViewModels.FolderTreeNode
{
    /// <summary>
    /// Base class for cabinet-related folder tree entities.
    /// </summary>
    public abstract class FolderTreeCabinetNodeViewModelBase : FolderTreeNodeViewModelBase
    {
        private readonly INdContainerImageProvider ndContainerImageProvider;

        protected FolderTreeCabinetNodeViewModelBase(IFolderTreeNodeViewModelFactory folderTreeNodeViewModelFactory,
            IDialogFactory dialogFactory,
            IExceptionLogger exceptionLogger,
            INdContainerImageProvider ndContainerImageProvider,
            IActionLogger actionLogger)
            : base(folderTreeNodeViewModelFactory, dialogFactory, exceptionLogger, actionLogger)
        {
            this.ndContainerImageProvider = ndContainerImageProvider;
        }

        /// <summary>
        /// Fixed to the cabinet container type for every subclass; the second argument is always
        /// true.
        /// </summary>
        public override BitmapSource Icon => ndContainerImageProvider.GetImage(NdSyncContainerType.Cabinet, true);

        public FolderTreeNodeViewModelBase Initialize(FolderTreeNodeViewModelBase repositorySelectionTreeItemViewModel, NdCabinetInfo cabinetInfo)
        {
            // Runs the one-argument Initialize, which subclasses may override, before Id and Name
            // are assigned. Group nodes created later as children read this Id as their cabinet
            // Id.
            Initialize( repositorySelectionTreeItemViewModel);
            Id = cabinetInfo.Id;
            Name = cabinetInfo.Name;
            return this;
        }
    }
}
