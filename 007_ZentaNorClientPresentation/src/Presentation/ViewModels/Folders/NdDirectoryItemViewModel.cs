/*
 * Wraps one real storage directory as a tree node, taking its name and icon from the
 * StorageItemInfo it was given. Children are loaded from the adapter for this node's own model
 * through the injected task helper. A flag chooses between the full filtered content and the
 * subfolders only.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Rest.Client;

namespace ZentaNor.Client.Presentation.ViewModels
{
	public class NdDirectoryItemViewModel : ItemViewModel
	{
		private readonly INdFileExplorerAdapter adapter;
		private readonly ITaskFactoryHelper taskFactoryHelper;
		/// <summary>
		/// Joins the item type and the name with no separator.
		/// </summary>
		private const string STRING_REPRESENTATION = "{0}{1}";

		public NdDirectoryItemViewModel(IUnityContainer conatiner,
										StorageItemInfo model,
										ItemViewModel parent,
										INdFileExplorerAdapter adapter,
										ITaskFactoryHelper taskFactoryHelper)
			: base(conatiner, adapter, model, parent)
		{
			this.adapter = adapter;
			this.taskFactoryHelper = taskFactoryHelper;
		}

		protected override Task<List<StorageItemInfo>> GetChildrenModels(bool includeNonContainerItems, string operationId)
		{
			// Unlike FoldersItemViewModel, it queries with this node's own Model. The work is
			// started through taskFactoryHelper rather than Task.Factory.
			return taskFactoryHelper.StartNew(() => (includeNonContainerItems ? adapter.GetDirectoryContent(Model, DocumentTypeFilter) : adapter.GetDirectories(Model)).ToResult());
		}

		protected override BitmapSource CreateImage(bool smallIcon)
		{
			// The icon follows the model's item type, so a folder and some other container type
			// can show different images.
			return NdImageProvider.GetImage(Model.ItemType, smallIcon);
		}

		public override string Name
		{
			get { return Model.Name; }
		}

		public override string ToString()
		{
			// For an ItemType of Folder and a Name of "Plans", the enum's name is formatted in and
			// the result is "FolderPlans".
			return string.Format(STRING_REPRESENTATION, Model.ItemType, Name);
		}
	}
}
