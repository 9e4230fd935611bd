/*
 * Represents a "Folders" navigation node whose content is fetched for its parent's model rather
 * than its own. A flag selects between the full directory content, filtered by document type, and
 * the subdirectories only. The node has a fixed id, a localized name and the folder icon.
 */
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Rest.Client;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace ZentaNor.Client.Presentation.ViewModels
{
	public class FoldersItemViewModel : ItemViewModel
	{
		private const string ID = "Folders";
		/// <summary>
		/// Format for ToString; with a Name of "Archive" it yields "Folder Archive".
		/// </summary>
		private const string STRING_REPRESENTATION = "Folder {0}";

		private readonly INdFileExplorerAdapter adapter;

		public FoldersItemViewModel(IUnityContainer container, INdFileExplorerAdapter adapter, ItemViewModel parent)
			: base(container, adapter, new StorageItemInfo { ItemType = StorageItemType.Folders }, parent)
		{
			this.adapter = adapter;
		}

		protected override Task<List<StorageItemInfo>> GetChildrenModels(bool includeNonContainerItems, string operationId)
		{
			// With includeNonContainerItems true it asks for the whole content filtered by
			// DocumentTypeFilter; with false it asks for directories only. Both use Parent.Model,
			// which must be non-null when the task runs.
			return Task.Factory.StartNew(() => (includeNonContainerItems ? adapter.GetDirectoryContent(Parent.Model, DocumentTypeFilter) : adapter.GetDirectories(Parent.Model)).ToResult());
		}

		protected override BitmapSource CreateImage(bool smallIcon)
		{
			return NdImageProvider.GetImage(StorageItemType.Folder, smallIcon);
		}

		public override string Name
		{
			get { return Properties.Resources.FolderTitle; }
		}

		public override string Id
		{
			get { return ID; }
		}

		public override string ToString()
		{
			return String.Format(STRING_REPRESENTATION, Name);
		}
	}
}
