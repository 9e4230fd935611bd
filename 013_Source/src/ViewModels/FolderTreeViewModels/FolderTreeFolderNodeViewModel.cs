/*
 * Implements a folder node that can be synchronized and whose children are fetched from the
 * server. Initialize takes Name and the envelope Id from a document stat before running the
 * synchronizable base setup. GetContent lists the folder by that Id and passes each returned stat
 * to the factory, which makes one child per stat. The node always uses the folder image.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.ViewModels.Factories;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;

namespace ZentaNor.SyncClient.ViewModels.FolderTreeNode
{
    /// <summary>
    /// The folder item tree node entity representation.
    /// </summary>
    public class FolderTreeFolderNodeViewModel : FolderTreeSynchronizableNodeViewModelBase
    {
        /// <summary>
        /// Image provider for the folder icon; sync client for listing the folder's content.
        /// </summary>
        private readonly INdContainerImageProvider ndContainerImageProvider;
        private readonly INdSyncClient ndSyncClient;

        public FolderTreeFolderNodeViewModel(IFolderTreeNodeViewModelFactory folderTreeNodeViewModelFactory,
            IDialogFactory dialogFactory,
            IExceptionLogger exceptionLogger,
            ISyncContainerOperationsAdapter syncContainerOperationAdapter,
            INdSyncClient ndSyncClient,
            INdContainerImageProvider ndContainerImageProvider,
            IActionLogger actionLogger)
            : base(folderTreeNodeViewModelFactory, dialogFactory, exceptionLogger, syncContainerOperationAdapter, actionLogger)
        {
            this.ndContainerImageProvider = ndContainerImageProvider;
            this.ndSyncClient = ndSyncClient;
        }

        /// <summary>
        /// Always the folder image; the second argument is always true.
        /// </summary>
        public override BitmapSource Icon => ndContainerImageProvider.GetImage(NdSyncContainerType.Folder, true);

        public FolderTreeFolderNodeViewModel Initialize(FolderTreeNodeViewModelBase parentFolderTreeNodeViewModel, NdDocumentStat folderInformation)
        {
            // Name and Id must be set before the one-argument Initialize. The synchronizable base
            // reads Id there to look up saved sync state and pending operations, and reads Name
            // when saving one. Id is the folder's Envelope value.
            Name = folderInformation.Name;
            Id = folderInformation.Envelope;
            Initialize(parentFolderTreeNodeViewModel);
            return this;
        }

        protected override OperationResult<ICollection<FolderTreeNodeViewModelBase>> GetContent()
        {
            // Requests this folder's content by its envelope Id, passing true and null unchanged.
            // ContinueWith then maps the Results to child nodes.
            return ndSyncClient.GetFolderContent(Id, true, null)
                .ContinueWith(folderContent => ToSelectionTreeItemViewModels(folderContent.Results));
        }

        private ICollection<FolderTreeNodeViewModelBase> ToSelectionTreeItemViewModels(IEnumerable<NdDocumentStat> folderContent)
        {
            // Creates one child per document stat with this folder as parent. ToList evaluates the
            // query once, and an empty folder gives an empty list.
            return folderContent.Select(info => (FolderTreeNodeViewModelBase)FolderTreeNodeViewModelFactory.CreateFolderTreeNodeViewModel(this, info)).ToList();
        }
    }
}
