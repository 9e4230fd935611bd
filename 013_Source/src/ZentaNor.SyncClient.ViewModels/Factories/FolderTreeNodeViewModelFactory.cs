/*
 * Builds folder-tree node view models. Each method resolves the concrete node type from the Unity
 * container, which supplies its constructor dependencies, and then calls that node's Initialize
 * with its parent node and the data it shows. Cabinet nodes are split into three kinds by flags on
 * the cabinet info. Item nodes are split by the container type that the converter derives from the
 * item's envelope. Every method returns the shared base type, so callers can add any node kind to
 * the tree the same way.
 */
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.ViewModels.FolderTreeNode;

namespace ZentaNor.SyncClient.ViewModels.Factories
{
	public class FolderTreeNodeViewModelFactory : IFolderTreeNodeViewModelFactory
	{
		private readonly IUnityContainer unityContainer;
		/// <summary>
		/// Maps an item's envelope to its container type, which picks the node class in
		/// CreateFolderTreeNodeViewModel.
		/// </summary>
		private readonly IEnvelopeIdToNdSyncContainerTypeConverter envelopeIdToNdSyncContainerTypeConverter;

		public FolderTreeNodeViewModelFactory(IUnityContainer unityContainer, IEnvelopeIdToNdSyncContainerTypeConverter envelopeIdToNdSyncContainerTypeConverter)
		{
			this.unityContainer = unityContainer;
			this.envelopeIdToNdSyncContainerTypeConverter = envelopeIdToNdSyncContainerTypeConverter;
		}

		public FolderTreeNodeViewModelBase CreateFolderTreeLoadingNodeViewModel(FolderTreeNodeViewModelBase parentFolderTreeNodeViewModel)
		{
			return unityContainer
				.Resolve<FolderTreeLoadingNodeViewModel>()
				.Initialize(parentFolderTreeNodeViewModel);
		}

		public FolderTreeNodeViewModelBase CreateUserFolderTreeNodeViewModel(UserInfo userInfo)
		{
			return unityContainer
				.Resolve<FolderTreeUserNodeViewModel>()
				.Initialize(userInfo);
		}

		/// <summary>
		/// The repository node receives the whole cabinet list, along with the user node as its
		/// parent.
		/// </summary>
		public FolderTreeNodeViewModelBase CreateRepositoryFolderTreeNodeViewModel(FolderTreeNodeViewModelBase userFolderTreeNodeViewModel, IEnumerable<NdCabinetInfo> repositoryCabinets)
		{
			return unityContainer
				.Resolve<FolderTreeRepositoryNodeViewModel>()
				.Initialize(userFolderTreeNodeViewModel, repositoryCabinets);
		}

		/// <summary>
		/// Only the resolved class varies between cabinet kinds; all three are initialized through
		/// the same FolderTreeCabinetNodeViewModelBase call below.
		/// </summary>
		public FolderTreeNodeViewModelBase CreateCabinetFolderTreeNodeViewModel(FolderTreeNodeViewModelBase repositoryFolderTreeNodeViewModel, NdCabinetInfo cabinetInfo)
		{
			FolderTreeCabinetNodeViewModelBase cabinetViewModel;

			// The external-user check runs first. A cabinet with both flags set to "1" and
			// WorkspaceAttributeID 5 therefore gets the external-user node, not the workspaces
			// node.
			if (CheckIfExternalUserCabinetWithCollaborationSpaces(cabinetInfo))
			{
				cabinetViewModel = unityContainer
					.Resolve<FolderTreeExternalUserCabinetNodeViewModel>();
			}
			else if (CheckIfCabinetHasWorkspaces(cabinetInfo))
			{
				cabinetViewModel = unityContainer
					.Resolve<FolderTreeCabinetWithWorkspacesNodeViewModel>();
			}
			else
			{
				cabinetViewModel = unityContainer
					.Resolve<FolderTreeCabinetWithoutWorkspacesNodeViewModel>();
			}

			// Initialize runs only after the branch has settled on a type, so every cabinet kind
			// gets the same parent and cabinet data.
			return cabinetViewModel.Initialize(repositoryFolderTreeNodeViewModel, cabinetInfo);
		}

		public FolderTreeNodeViewModelBase CreateCabinetFoldersGroupFolderTreeNodeViewModel(FolderTreeNodeViewModelBase cabinetFolderTreeNodeViewModel)
		{
			return unityContainer
				.Resolve<FolderTreeCabinetFoldersGroupNodeViewModel>()
				.Initialize(cabinetFolderTreeNodeViewModel);
		}

		public FolderTreeNodeViewModelBase CreateCabinetRecentWorkspacesGroupFolderTreeNodeViewModel(FolderTreeNodeViewModelBase cabinetFolderTreeNodeViewModel)
		{
			return unityContainer
				.Resolve<FolderTreeCabinetRecentWorkspacesGroupNodeViewModel>()
				.Initialize(cabinetFolderTreeNodeViewModel);
		}

		public FolderTreeNodeViewModelBase CreateCabinetFavoriteWorkspacesGroupFolderTreeNodeViewModel(FolderTreeNodeViewModelBase cabinetFolderTreeNodeViewModel)
		{
			return unityContainer
				.Resolve<FolderTreeCabinetFavoriteWorkspacesGroupNodeViewModel>()
				.Initialize(cabinetFolderTreeNodeViewModel);
		}

		public FolderTreeNodeViewModelBase CreateFolderTreeNodeViewModel(FolderTreeNodeViewModelBase parentFolderTreeNodeViewModel, NdDocumentStat ndItemInformation)
		{
			// The envelope alone decides the node type; name and other fields of the stat play no
			// part in the choice.
			var ndSyncContainerType = envelopeIdToNdSyncContainerTypeConverter.GetNdSyncContainerType(ndItemInformation.Envelope);

			switch (ndSyncContainerType)
			{
				case NdSyncContainerType.Workspace:
					return unityContainer
						.Resolve<FolderTreeWorkspaceNodeViewModel>()
						.Initialize(parentFolderTreeNodeViewModel, ndItemInformation);
					
				case NdSyncContainerType.Folder:
					return unityContainer
						.Resolve<FolderTreeFolderNodeViewModel>()
						.Initialize(parentFolderTreeNodeViewModel, ndItemInformation);

				case NdSyncContainerType.Filter:
					return unityContainer
						.Resolve<FolderTreeFilterNodeViewModel>()
						.Initialize(parentFolderTreeNodeViewModel, ndItemInformation);

				case NdSyncContainerType.CollaborationSpace:
					return unityContainer
						.Resolve<FolderTreeCollaborationSpaceNodeViewModel>()
						.Initialize(parentFolderTreeNodeViewModel, ndItemInformation);

				// Any container type outside the four cases throws ArgumentException with that
				// type in the message, so no node is built.
				default:
					throw new System.ArgumentException($"Specified container type {ndSyncContainerType} is not supported.");
			}
		}

		private bool CheckIfExternalUserCabinetWithCollaborationSpaces(NdCabinetInfo cabinetInfo)
		{
			// The flags are strings, and only an exact "1" counts. "true", "0" or null make the
			// check false.
			return cabinetInfo.IsUserExternalToCabinet == "1" && cabinetInfo.IsCollaborationSpacesEnabled == "1";
		}

		private bool CheckIfCabinetHasWorkspaces(NdCabinetInfo cabinetInfo)
		{
			// Only a positive attribute id counts as having workspaces. Zero or a negative id
			// falls through to the without-workspaces node.
			return cabinetInfo.WorkspaceAttributeID > 0;
		}
	}
}
