/*
 * Provides the cabinet's favorite-workspaces group node. It gives the node a fixed Id and caption
 * and draws it with the workspace image. Its children come from the sync client's list of the
 * user's favorite workspaces in the parent cabinet.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.ViewModels.Factories;
using ZentaNor.SyncClient.Properties;

namespace ZentaNor.SyncClient.ViewModels.FolderTreeNode
{
    /// <summary>
    /// The favorite workspaces cabinet group item tree node entity representation.
    /// </summary>
    public class FolderTreeCabinetFavoriteWorkspacesGroupNodeViewModel : FolderTreeCabinetGroupNodeViewModelBase
    {
        public FolderTreeCabinetFavoriteWorkspacesGroupNodeViewModel(IFolderTreeNodeViewModelFactory folderTreeNodeViewModelFactory,
            IDialogFactory dialogFactory,
            IExceptionLogger exceptionLogger,
            INdSyncClient ndSyncClient,
            INdContainerImageProvider ndContainerImageProvider,
            IActionLogger actionLogger)
            : base(folderTreeNodeViewModelFactory, dialogFactory, exceptionLogger, ndSyncClient, ndContainerImageProvider, actionLogger)
        {
        }
        /// <summary>
        /// Selects the workspace image for this group; the base class passes this type to the image
        /// provider when the icon is read.
        /// </summary>
        protected override NdSyncContainerType CabinetGroupContainerType => NdSyncContainerType.Workspace;

        public override FolderTreeNodeViewModelBase Initialize(FolderTreeNodeViewModelBase cabinetFolderTreeNodeViewModel)
        {
            // The base call attaches the parent cabinet node and records that cabinet's Id for
            // loading content. The fixed Id set next names this group node itself and does not
            // replace the cabinet Id.
            base.Initialize(cabinetFolderTreeNodeViewModel);
            Id = "FavoriteWorkspaces";
            Name = Resources.FavoriteWorkspacesCaption;
            return this;
        }

        protected override OperationResult<NdList> GetCabinetGroupContent(INdSyncClient ndSyncClient, string cabinetId)
        {
            // cabinetId is the parent cabinet's Id, set by the base Initialize. Each favorite
            // workspace returned in the list becomes one child node.
            return ndSyncClient.GetUserFavoriteWorkspaces(cabinetId);
        }
    }
}
