/*
 * Represents a recent-workspaces node whose children are fetched by the parent's model id. It
 * shows the directory icon and a localized title. Its OnChildrenSet override is empty, so the base
 * handling of a newly set child list is skipped entirely.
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
	public class RecentWorkspacesItemViewModel : ItemViewModel
	{
		private const string ID = "RecentWorkspaces";

		private readonly INdFileExplorerAdapter adapter;

		public RecentWorkspacesItemViewModel(IUnityContainer container, INdFileExplorerAdapter adapter, ItemViewModel parent)
			: base(container, adapter, new StorageItemInfo { ItemType = StorageItemType.RecentWorkspaces }, parent)
		{
			this.adapter = adapter;
		}

		/// <summary>
		/// The body is empty and does not call the base, so no post-processing is applied to the
		/// loaded children here.
		/// </summary>
		protected override void OnChildrenSet(ref List<ItemViewModel> infos)
		{
		}

		protected override Task<List<StorageItemInfo>> GetChildrenModels(bool includeNonContainerItems, string operationId)
		{
			// Parent and Parent.Model must be set when the task runs, since their Id is read
			// inside it.
			return Task.Factory.StartNew(() => adapter.GetRecentWorkspaces(Parent.Model.Id).ToResult());
		}

		protected override BitmapSource CreateImage(bool smallIcon)
		{
			return NdImageProvider.GetImage(StorageItemType.Directory, smallIcon);
		}

		public override string Id
		{
			get { return ID; }
		}

		public override string Name
		{
			get { return Common.Properties.Resources.RecentWorkspacesTitle; }
		}
	}
}
