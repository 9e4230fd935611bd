/*
 * Tree node for one repository, built from the list of cabinets that belong to it. Expanding it
 * creates one cabinet node per cabinet through the factory, with no server call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.ViewModels.Factories;

namespace ZentaNor.SyncClient.ViewModels.FolderTreeNode
{
    public class FolderTreeRepositoryNodeViewModel : FolderTreeNodeViewModelBase
    {
        /// <summary>
        /// Copied to a list in `Initialize`; `GetContent` later reads it on a worker task.
        /// </summary>
        private ICollection<NdCabinetInfo> repositoryCabinets;

        public FolderTreeRepositoryNodeViewModel(IFolderTreeNodeViewModelFactory folderTreeNodeViewModelFactory, IDialogFactory dialogFactory,
            IExceptionLogger exceptionLogger, IActionLogger actionLogger)
            : base(folderTreeNodeViewModelFactory, dialogFactory, exceptionLogger, actionLogger)
        {
        }

        public override BitmapSource Icon => null;

        public FolderTreeRepositoryNodeViewModel Initialize(FolderTreeNodeViewModelBase userSelectionTreeItemViewModel,
            IEnumerable<NdCabinetInfo> repositoryCabinets)
        {
            // Base initialization runs first so that the `Id`, `Name` and `Path` set below
            // overwrite what it derived.
            Initialize(userSelectionTreeItemViewModel);
            this.repositoryCabinets = repositoryCabinets.ToList();

            // `Id` and `Name` come from the first cabinet, since all cabinets passed in belong to
            // one repository. An empty list leaves both null.
            Id = this.repositoryCabinets.FirstOrDefault()?.RepositoryId;
            Name = this.repositoryCabinets.FirstOrDefault()?.RepositoryName;
            // The path is just the parent's name, not the combined path built by the base class.
            Path = Parent.Name;

            return this;
        }

        protected override OperationResult<ICollection<FolderTreeNodeViewModelBase>> GetContent()
        {
            // Always reports success, because the cabinets are already in memory.
            return OperationResult.Successful(CreateRepositoryCabinetsNodes());
        }

        private ICollection<FolderTreeNodeViewModelBase> CreateRepositoryCabinetsNodes()
        {
            return repositoryCabinets.Select(CreateCabinetNodeViewModel).ToList();
        }

        private FolderTreeNodeViewModelBase CreateCabinetNodeViewModel(NdCabinetInfo cabinetInfo)
        {
            return FolderTreeNodeViewModelFactory.CreateCabinetFolderTreeNodeViewModel(this, cabinetInfo);
        }
    }
}
