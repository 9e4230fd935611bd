/*
 * Implements a cabinet node whose children are built locally instead of fetched from the server.
 * It creates three group nodes in order: recent workspaces, favorite workspaces and cabinet
 * folders. GetContent wraps them in a successful OperationResult. Each group then loads its own
 * content using this cabinet's Id.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.SyncClient.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.ViewModels.Factories;
using System.Collections.Generic;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;

namespace ZentaNor.SyncClient.ViewModels.FolderTreeNode
{
    /// <summary>
    /// The cabinet with workspaces item tree node entity representation.
    /// </summary>
    public class FolderTreeCabinetWithWorkspacesNodeViewModel : FolderTreeCabinetNodeViewModelBase
    {
        public FolderTreeCabinetWithWorkspacesNodeViewModel(IFolderTreeNodeViewModelFactory folderTreeNodeViewModelFactory,
            IDialogFactory dialogFactory,
            IExceptionLogger exceptionLogger,
            INdContainerImageProvider ndContainerImageProvider,
            IActionLogger actionLogger)
            : base(folderTreeNodeViewModelFactory, dialogFactory, exceptionLogger, ndContainerImageProvider, actionLogger)
        {
        }

        /// <summary>
        /// Overrides the inherited ShouldSortNodeContent with false, so the content keeps the
        /// recent, favorite, folders order built below.
        /// </summary>
        protected override bool ShouldSortNodeContent => false;

        protected override OperationResult<ICollection<FolderTreeNodeViewModelBase>> GetContent()
        {
            // Makes no server call, so this result is always successful.
            return OperationResult.Successful(GetCabinetGroups());
        }

        private ICollection<FolderTreeNodeViewModelBase> GetCabinetGroups()
        {
            var cabinetRecentWorkspacesGroup = FolderTreeNodeViewModelFactory.CreateCabinetRecentWorkspacesGroupFolderTreeNodeViewModel(this);
            var cabinetFavoriteWorkspacesGroup = FolderTreeNodeViewModelFactory.CreateCabinetFavoriteWorkspacesGroupFolderTreeNodeViewModel(this);
            // Pairs the two workspace groups through the base ConnectNodes; the folders group
            // stays unpaired.
            ConnectNodes(cabinetRecentWorkspacesGroup, cabinetFavoriteWorkspacesGroup);
            var cabinetFoldersGroup = FolderTreeNodeViewModelFactory.CreateCabinetFoldersGroupFolderTreeNodeViewModel(this);
            // A new array on each call, with every group created with this cabinet node as parent.
            return new[] { cabinetRecentWorkspacesGroup, cabinetFavoriteWorkspacesGroup, cabinetFoldersGroup };
        }
    }
}
