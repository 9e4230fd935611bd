/*
 * Placeholder folder-tree node that has no icon and cannot be expanded. It refuses any content
 * load by throwing NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.ViewModels.Factories;

namespace ZentaNor.SyncClient.ViewModels.FolderTreeNode
{
    public class FolderTreeLoadingNodeViewModel : FolderTreeNodeViewModelBase
    {
        public FolderTreeLoadingNodeViewModel(IFolderTreeNodeViewModelFactory folderTreeNodeViewModelFactory,
            IDialogFactory dialogFactory,
            IExceptionLogger exceptionLogger,
            IActionLogger actionLogger)
            : base(folderTreeNodeViewModelFactory, dialogFactory, exceptionLogger, actionLogger)
        { }

        public override bool CanBeExpanded => false;

        public override BitmapSource Icon => null;

        protected override OperationResult<ICollection<FolderTreeNodeViewModelBase>> GetContent()
        {
            // Any attempt to load children of this node fails with NotSupportedException.
            throw new NotSupportedException("Loading folder tree node does not support content loading operation");
        }
    }
}
