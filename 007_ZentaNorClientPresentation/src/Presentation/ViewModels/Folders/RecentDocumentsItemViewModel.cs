/*
 * Groups three fixed child nodes: recently edited, recently opened and recently added. It can also
 * list recently accessed documents as its own content. The constructor takes the three children,
 * makes itself their parent and replaces its Children with them in that order. GetDirectoryContent
 * chooses between the fixed children and a fetched document list. An optional flag makes the node
 * the populated and selected directory of the tree as soon as it is built.
 */
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace ZentaNor.Client.Presentation.ViewModels
{
	public class RecentDocumentsItemViewModel : ItemViewModel
	{
		private const string ID = "RecentDocumentsItemViewModel";

		private readonly INdFileExplorerAdapter adapter;
		private readonly ITaskFactoryHelper taskFactoryHelper;

		public RecentDocumentsItemViewModel(IUnityContainer container,
											RecentlyEditedItemViewModel recentlyEdited,
											RecentlyOpenedItemViewModel recentlyOpened,
											RecentlyAddedItemViewModel recentlyAdded,
											INdFileExplorerAdapter adapter,
											ITaskFactoryHelper taskFactoryHelper,
											BaseNavigationTreeViewModel treeViewModel,
											bool selectRecentDocs)
			: base(container, adapter, null, null, false)
		{
			recentlyEdited.Parent = this;
			recentlyOpened.Parent = this;
			recentlyAdded.Parent = this;

			this.adapter = adapter;
			this.taskFactoryHelper = taskFactoryHelper;

			// Clearing first leaves exactly the three given children, in the order edited, opened,
			// added.
			Children.Clear();
			Children.Add(recentlyEdited);
			Children.Add(recentlyOpened);
			Children.Add(recentlyAdded);

			// When requested, this node becomes both the tree's populated directory and the
			// selected item right away.
			if (selectRecentDocs)
			{
				treeViewModel.PopulatedDirectory = this;
				IsSelected = true;
			}
		}

		public override Task<List<ItemViewModel>> GetDirectoryContent(bool includeNonContainerItems, bool skipChildren = false, bool order = true, string operationId = null)
		{
			// If non-container items are wanted, loading goes to the base with skipChildren forced
			// to true. Otherwise a fresh copy of the three fixed children is returned at once,
			// without starting a task.
			return includeNonContainerItems ? base.GetDirectoryContent(true, true, order, operationId) : Task.FromResult(Children.ToList());
		}

		protected override Task<List<StorageItemInfo>> GetChildrenModels(bool includeNonContainerItems, string operationId)
		{
			return taskFactoryHelper.StartNew(() =>
			{
				var folders = adapter.GetRecentlyAccessedDocuments(DocumentTypeFilter, null);
				// A call without a result gives an empty list instead of null. The null passed
				// above fills the adapter's second parameter, where the sibling nodes pass an
				// operation id.
				if (!folders.HasResult)
				{
					return new List<StorageItemInfo>();
				}
				return folders.Result;
			});
		}

		protected override BitmapSource CreateImage(bool smallIcon)
		{
			return null;
		}

		public override string Name
		{
			get { return Resources.RecentDocumentsTitle; }
		}

		public override string Id
		{
			get { return ID; }
		}
	}
}
