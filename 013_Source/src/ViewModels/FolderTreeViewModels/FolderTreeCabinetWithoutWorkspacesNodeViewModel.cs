/*
 * Implements a cabinet node with a single child, the cabinet-folders group, built locally and
 * returned as an always-successful result.
 */
using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.SyncClient.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.ViewModels.Factories;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;

namespace ZentaNor.SyncClient.ViewModels.FolderTreeNode
{
    /// <summary>
    /// The cabinet without workspaces item tree node entity representation.
    /// </summary>
    public class FolderTreeCabinetWithoutWorkspacesNodeViewModel : FolderTreeCabinetNodeViewModelBase
    {
        public FolderTreeCabinetWithoutWorkspacesNodeViewModel(IFolderTreeNodeViewModelFactory folderTreeNodeViewModelFactory,
            IDialogFactory dialogFactory,
            IExceptionLogger exceptionLogger,
            INdContainerImageProvider ndContainerImageProvider,
            IActionLogger actionLogger)
            : base(folderTreeNodeViewModelFactory, dialogFactory, exceptionLogger, ndContainerImageProvider, actionLogger)
        {
        }

        protected override OperationResult<ICollection<FolderTreeNodeViewModelBase>> GetContent()
        {
            // Makes no server call, so the result is always successful and holds exactly one node.
            return OperationResult.Successful(GetCabinetFoldersGroup());
        }

        private ICollection<FolderTreeNodeViewModelBase> GetCabinetFoldersGroup()
        {
            // Created with this cabinet as parent, so the group lists folders for this cabinet's
            // Id.
            var cabinetFoldersGroup = FolderTreeNodeViewModelFactory.CreateCabinetFoldersGroupFolderTreeNodeViewModel(this);
            return new[] { cabinetFoldersGroup };
        }
    }
}
