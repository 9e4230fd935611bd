/*
 * Folder-tree node for a collaboration space, identified by its envelope. When expanded, it asks
 * the sync client for the space's container summary. Each returned DocumentModel is mapped to an
 * NdDocumentStat and handed to the node factory, which builds a child node whose parent is this
 * one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.ViewModels.Factories;

namespace ZentaNor.SyncClient.ViewModels.FolderTreeNode
{
    public class FolderTreeCollaborationSpaceNodeViewModel : FolderTreeSynchronizableNodeViewModelBase
    {
        private readonly INdSyncClient ndSyncClient;
        private readonly INdContainerImageProvider ndContainerImageProvider;

        public FolderTreeCollaborationSpaceNodeViewModel(IFolderTreeNodeViewModelFactory folderTreeNodeViewModelFactory,
            IDialogFactory dialogFactory,
            IExceptionLogger exceptionLogger,
            ISyncContainerOperationsAdapter syncContainerOperationAdapter,
            INdSyncClient ndSyncClient,
            INdContainerImageProvider ndContainerImageProvider,
            IActionLogger actionLogger)
            : base(folderTreeNodeViewModelFactory, dialogFactory, exceptionLogger, syncContainerOperationAdapter, actionLogger)
        {
            this.ndSyncClient = ndSyncClient;
            this.ndContainerImageProvider = ndContainerImageProvider;
        }

        /// <summary>
        /// Uses the collaboration-space image from the container image provider, passing true for
        /// its flag.
        /// </summary>
        public override BitmapSource Icon => ndContainerImageProvider.GetImage(NdSyncContainerType.CollaborationSpace, true);

        /// <summary>
        /// Name and Id must be set before the base Initialize runs; Id holds the envelope, and
        /// GetContent queries by it.
        /// </summary>
        public FolderTreeCollaborationSpaceNodeViewModel Initialize(FolderTreeNodeViewModelBase parentFolderTreeNodeViewModel, NdDocumentStat collaborationSpaceInformation)
        {
            Name = collaborationSpaceInformation.Name;
            Id = collaborationSpaceInformation.Envelope;

            Initialize(parentFolderTreeNodeViewModel);

            return this;
        }

        /// <summary>
        /// Fetches the containers under this space's Id; ContinueWith maps the response's Results
        /// into child nodes.
        /// </summary>
        protected override OperationResult<ICollection<FolderTreeNodeViewModelBase>> GetContent()
        {
            return ndSyncClient.GetContainerSummaryContainers(Id)
                .ContinueWith(listViewResponse => ToFolderTreeNodeViewModel(listViewResponse.Results));
        }

        private ICollection<FolderTreeNodeViewModelBase> ToFolderTreeNodeViewModel(IEnumerable<DocumentModel> collaborationSpaceContent)
        {
            // ToList materializes the children at once, so each factory call happens here rather
            // than on later enumeration.
            return collaborationSpaceContent.Select(ToNdDocumentStat)
                .Select(ndDocumentStat => FolderTreeNodeViewModelFactory.CreateFolderTreeNodeViewModel(this, ndDocumentStat)).ToList();
        }

        private NdDocumentStat ToNdDocumentStat(DocumentModel ndDocumentModel)
        {
            // EnvId becomes Envelope and DocId becomes Id; the remaining values are copied from
            // the attributes object.
            var attributes = ndDocumentModel.Attributes;
            return new NdDocumentStat
            {
                Envelope = ndDocumentModel.EnvId,
                Id = ndDocumentModel.DocId,
                Name = attributes.Name,
                Extension = attributes.Ext,
                CreatedBy = attributes.CreatedBy,
                CreatedByGuid = attributes.CreatedByGuid,
                CreatedDate = attributes.Created,
                ModifiedBy = attributes.ModifiedBy,
                ModifiedByGuid = attributes.ModifiedByGuid,
                ModifiedDate = attributes.Modified
            };
        }
    }
}
