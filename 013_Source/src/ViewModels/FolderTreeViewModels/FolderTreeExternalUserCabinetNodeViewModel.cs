/*
 * Implements the external-user cabinet node, whose children come from the server instead of fixed
 * groups. GetContent asks the sync client for this cabinet's collaboration spaces by Id.
 * ContinueWith then maps each returned item's standard attributes to a child node through the
 * factory. Icon, Id and Name come from the cabinet base class.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.ViewModels.Factories;
using System.Collections.Generic;
using System.Linq;

namespace ZentaNor.SyncClient.ViewModels.FolderTreeNode
{
    /// <summary>
    /// The external cabinet item tree node entity representation.
    /// </summary>
    public class FolderTreeExternalUserCabinetNodeViewModel : FolderTreeCabinetNodeViewModelBase
    {
        /// <summary>
        /// Sync client used only to list this cabinet's collaboration spaces.
        /// </summary>
        private readonly INdSyncClient ndSyncClient;

        public FolderTreeExternalUserCabinetNodeViewModel(IFolderTreeNodeViewModelFactory folderTreeNodeViewModelFactory,
            IDialogFactory dialogFactory,
            IExceptionLogger exceptionLogger,
            INdContainerImageProvider ndContainerImageProvider,
            INdSyncClient ndSyncClient,
            IActionLogger actionLogger)
            : base(folderTreeNodeViewModelFactory, dialogFactory, exceptionLogger, ndContainerImageProvider, actionLogger)
        {
            this.ndSyncClient = ndSyncClient;
        }

        protected override OperationResult<ICollection<FolderTreeNodeViewModelBase>> GetContent()
        {
            // Id is the cabinet Id set by the base Initialize overload from the cabinet info, so
            // content must be requested after that overload has run.
            return ndSyncClient.GetCabinetCollaborationSpaces(Id)
                .ContinueWith(collaborationSpacesSearchResult => CreateCollaborationSpacesNodes(collaborationSpacesSearchResult));
        }

        private ICollection<FolderTreeNodeViewModelBase> CreateCollaborationSpacesNodes(NdContentItemsListWithAttributes collaborationSpacesSearchResult)
        {
            // Only each item's StandardAttributes reach the factory, which creates one child per
            // item with this cabinet as parent. No items give an empty list.
            return collaborationSpacesSearchResult
                .NdContentItemWithAttributes
                .Select(collaborationSpace => collaborationSpace.StandardAttributes)
                .Select(collaborationSpaceStandardInfo => (FolderTreeNodeViewModelBase)FolderTreeNodeViewModelFactory.CreateFolderTreeNodeViewModel(this, collaborationSpaceStandardInfo)).ToList();
        }
    }
}
