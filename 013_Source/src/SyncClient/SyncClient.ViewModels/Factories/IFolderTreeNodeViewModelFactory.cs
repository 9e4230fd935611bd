/*
 * Declares a factory whose methods all return FolderTreeNodeViewModelBase, so callers can build a
 * tree of mixed node kinds without naming concrete types. Every method except the user-node one
 * takes an existing node, and the parameter names chain the nodes as user, then repository, then
 * cabinet, then group and folder nodes.
 */
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.ViewModels.FolderTreeNode;
using System.Collections.Generic;

namespace ZentaNor.SyncClient.ViewModels.Factories
{
    public interface IFolderTreeNodeViewModelFactory
    {
        FolderTreeNodeViewModelBase CreateFolderTreeLoadingNodeViewModel(
            FolderTreeNodeViewModelBase parentFolderTreeNodeViewModel);
        /// <summary>
        /// Takes no node argument, so it is the only method here that can start a new tree.
        /// </summary>
        FolderTreeNodeViewModelBase CreateUserFolderTreeNodeViewModel(UserInfo userInfo);
        /// <summary>
        /// Receives the whole cabinet collection, whereas the cabinet method takes one
        /// NdCabinetInfo at a time.
        /// </summary>
        FolderTreeNodeViewModelBase CreateRepositoryFolderTreeNodeViewModel(
            FolderTreeNodeViewModelBase userFolderTreeNodeViewModel, IEnumerable<NdCabinetInfo> repositoryCabinets);
        FolderTreeNodeViewModelBase CreateCabinetFolderTreeNodeViewModel(
            FolderTreeNodeViewModelBase repositoryFolderTreeNodeViewModel, NdCabinetInfo cabinetInfo);
        FolderTreeNodeViewModelBase CreateCabinetFoldersGroupFolderTreeNodeViewModel(
            FolderTreeNodeViewModelBase cabinetFolderTreeNodeViewModel);
        FolderTreeNodeViewModelBase CreateCabinetRecentWorkspacesGroupFolderTreeNodeViewModel(
            FolderTreeNodeViewModelBase cabinetFolderTreeNodeViewModel);
        FolderTreeNodeViewModelBase CreateCabinetFavoriteWorkspacesGroupFolderTreeNodeViewModel(
            FolderTreeNodeViewModelBase cabinetFolderTreeNodeViewModel);
        FolderTreeNodeViewModelBase CreateFolderTreeNodeViewModel(
            FolderTreeNodeViewModelBase parentFolderTreeNodeViewModel,
            NdDocumentStat ndItemInformation);
    }
}
