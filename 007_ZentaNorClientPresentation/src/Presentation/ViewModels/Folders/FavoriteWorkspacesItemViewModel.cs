/*
 * Represents a navigation node for favorite workspaces. It loads its children asynchronously from
 * the adapter, keyed by the parent's model id. Once the children are set, it places an extra
 * factory-built entry in front of them. It shows the directory icon rather than an icon of its own
 * item type.
 */
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Rest.Client;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace ZentaNor.Client.Presentation.ViewModels
{
	public class FavoriteWorkspacesItemViewModel : ItemViewModel
	{
		/// <summary>
		/// Fixed identifier returned by Id, so every instance of this node shares the same id.
		/// </summary>
		private const string ID = "FavoriteWorkspaces";

		private readonly INdFileExplorerAdapter adapter;
		/// <summary>
		/// Kept only to build the leading entry in OnChildrenSet.
		/// </summary>
		private readonly ViewModelFactory viewModelFactory;

		/// <summary>
		/// The model is a fresh StorageItemInfo carrying only the FavoriteWorkspaces item type; the
		/// real data comes from the parent's model id when children load.
		/// </summary>
		public FavoriteWorkspacesItemViewModel(IUnityContainer container, INdFileExplorerAdapter adapter, ItemViewModel parent, ViewModelFactory viewModelFactory)
			: base(container, adapter, new StorageItemInfo { ItemType = StorageItemType.FavoriteWorkspaces }, parent)
		{
			this.adapter = adapter;
			this.viewModelFactory = viewModelFactory;
		}

		public override string Id
		{
			get { return ID; }
		}

		public override string Name
		{
			get { return Common.Properties.Resources.FavoriteWorkspacesTitle; }
		}

		protected override Task<List<StorageItemInfo>> GetChildrenModels(bool includeNonContainerItems, string operationId)
		{
			// Reads Parent.Model.Id when the task runs, not when it is created, so Parent and its
			// Model must be set by then; the adapter call runs off the calling thread.
			return Task.Factory.StartNew(() => adapter.GetFavoriteWorkspaces(Parent.Model.Id).ToResult());
		}

		protected override void OnChildrenSet(ref List<ItemViewModel> infos)
		{
			// The base handling runs first so the insert below lands on the final list and keeps
			// the added entry at index 0 ahead of every loaded workspace.
			base.OnChildrenSet(ref infos);
			infos.Insert(0, viewModelFactory.CreateAddFavoriteWorkspaceItemViewModel(this));
		}

		protected override BitmapSource CreateImage(bool smallIcon)
		{
			return NdImageProvider.GetImage(StorageItemType.Directory, smallIcon);
		}
	}
}
