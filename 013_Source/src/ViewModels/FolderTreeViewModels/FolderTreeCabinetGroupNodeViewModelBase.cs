/*
 * Holds the shared logic for group nodes that sit directly under a cabinet node. Initialize
 * captures the parent cabinet's Id. Each subclass chooses a container type for the icon and a
 * sync-client call that lists the group. GetContent chains that call with ContinueWith and passes
 * the result's Results to a mapping that has the factory build one child node per document stat.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.ViewModels.Factories;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace ZentaNor.SyncClient.ViewModels.FolderTreeNode
{
    /// <summary>
    /// Base class for the embedded cabinet-related folders (e. g. "My cabinets", or "Shared cabinets").
    /// </summary>
    public abstract class FolderTreeCabinetGroupNodeViewModelBase : FolderTreeNodeViewModelBase
    {
        private readonly INdSyncClient ndSyncClient;
        private readonly INdContainerImageProvider ndContainerImageProvider;

        /// <summary>
        /// Parent cabinet's Id: null until Initialize runs, then passed unchanged to every
        /// GetCabinetGroupContent call.
        /// </summary>
        private string cabinetId;

        protected FolderTreeCabinetGroupNodeViewModelBase(IFolderTreeNodeViewModelFactory folderTreeNodeViewModelFactory,
            IDialogFactory dialogFactory,
            IExceptionLogger exceptionLogger,
            INdSyncClient ndSyncClient,
            INdContainerImageProvider ndContainerImageProvider,
            IActionLogger actionLogger)
            : base(folderTreeNodeViewModelFactory, dialogFactory, exceptionLogger, actionLogger)
        {
            this.ndSyncClient = ndSyncClient;
            this.ndContainerImageProvider = ndContainerImageProvider;
        }

        /// <summary>
        /// Re-evaluated on every read from the subclass's container type; the second argument is
        /// always true here.
        /// </summary>
        public override BitmapSource Icon => ndContainerImageProvider.GetImage(CabinetGroupContainerType, true);
        protected abstract NdSyncContainerType CabinetGroupContainerType { get; }

        public override FolderTreeNodeViewModelBase Initialize(FolderTreeNodeViewModelBase cabinetFolderTreeNodeViewModel)
        {
            base.Initialize(cabinetFolderTreeNodeViewModel);
            // Must follow the base call, which takes the parent node. The cabinet Id comes from
            // the parent because subclasses overwrite this node's own Id with a fixed group name
            // right after.
            cabinetId = Parent.Id;
            return this;
        }

        protected override OperationResult<ICollection<FolderTreeNodeViewModelBase>> GetContent()
        {
            // The subclass supplies the server call, and ContinueWith turns its Results into child
            // nodes.
            return GetCabinetGroupContent(ndSyncClient, cabinetId)
                .ContinueWith(content => ToSelectionTreeItemViewModel(content.Results));
        }

        protected abstract OperationResult<NdList> GetCabinetGroupContent(INdSyncClient ndSyncClient, string cabinetId);

        private ICollection<FolderTreeNodeViewModelBase> ToSelectionTreeItemViewModel(IEnumerable<NdDocumentStat> content)
        {
            // One factory-built child per stat, each with this group as parent. ToList evaluates
            // the query once, and an empty listing gives an empty list.
            return content.Select(info => (FolderTreeNodeViewModelBase) FolderTreeNodeViewModelFactory.CreateFolderTreeNodeViewModel(this, info)).ToList();
        }
    }
}
