/*
 * Folder-tree node for a filter, shown with the filter icon. It takes its name and envelope id
 * from an NdDocumentStat and sets up its parent link through the base Initialize. It cannot be
 * expanded and reports no children.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.ViewModels.Factories;

namespace ZentaNor.SyncClient.ViewModels.FolderTreeNode
{
    public class FolderTreeFilterNodeViewModel : FolderTreeSynchronizableNodeViewModelBase
    {
        private readonly INdContainerImageProvider ndContainerImageProvider;

        public FolderTreeFilterNodeViewModel(IFolderTreeNodeViewModelFactory folderTreeNodeViewModelFactory,
            IDialogFactory dialogFactory,
            IExceptionLogger exceptionLogger,
            ISyncContainerOperationsAdapter syncContainerOperationAdapter,
            INdContainerImageProvider ndContainerImageProvider,
            IActionLogger actionLogger)
            : base(folderTreeNodeViewModelFactory, dialogFactory, exceptionLogger, syncContainerOperationAdapter, actionLogger)
        {
            this.ndContainerImageProvider = ndContainerImageProvider;
        }

        /// <summary>
        /// Filters are leaves in this tree, so the node never offers expansion.
        /// </summary>
        public override bool CanBeExpanded => false;

        public override BitmapSource Icon => ndContainerImageProvider.GetImage(NdSyncContainerType.Filter, true);

        /// <summary>
        /// Sets Name and Id (the envelope) before the base Initialize runs, as the
        /// collaboration-space node does.
        /// </summary>
        public FolderTreeFilterNodeViewModel Initialize(FolderTreeNodeViewModelBase parentFolderTreeNodeViewModel, NdDocumentStat filterInformation)
        {
            Name = filterInformation.Name;
            Id = filterInformation.Envelope;

            Initialize(parentFolderTreeNodeViewModel);

            return this;
        }

        protected override OperationResult<ICollection<FolderTreeNodeViewModelBase>> GetContent()
        {
            // The cast makes the generic result type ICollection to match the override's return
            // type; without it, a List result would be inferred.
            return OperationResult.Successful((ICollection<FolderTreeNodeViewModelBase>) new List<FolderTreeNodeViewModelBase>());
        }
    }
}
