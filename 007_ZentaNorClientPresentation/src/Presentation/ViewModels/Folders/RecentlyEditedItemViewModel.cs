/*
 * Represents the "recently edited" documents node. Its children come from the adapter, filtered by
 * DocumentTypeFilter and tagged with the caller's operation id, on the injected task helper. It
 * has no parent at construction; RecentDocumentsItemViewModel assigns itself as the parent
 * afterwards.
 */
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Rest.Client;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace ZentaNor.Client.Presentation.ViewModels
{
	public class RecentlyEditedItemViewModel : ItemViewModel
	{
		private const string ID = "RecentlyEditedDocuments";

		private readonly INdFileExplorerAdapter adapter;
		private readonly ITaskFactoryHelper taskFactoryHelper;

		public RecentlyEditedItemViewModel(IUnityContainer container,
										INdFileExplorerAdapter adapter,
										ITaskFactoryHelper taskFactoryHelper)
			: base(container, adapter, null, null)
		{
			this.adapter = adapter;
			this.taskFactoryHelper = taskFactoryHelper;
		}

		protected override Task<List<StorageItemInfo>> GetChildrenModels(bool includeNonContainerItems, string operationId)
		{
			// The operationId is passed straight to the adapter along with the current document
			// type filter.
			return taskFactoryHelper.StartNew(() => adapter.GetRecentlyEditedDocuments(DocumentTypeFilter, operationId).ToResult());
		}

		protected override BitmapSource CreateImage(bool smallIcon)
		{
			// A null image leaves this node with no icon.
			return null;
		}

		public override string Id
		{
			get { return ID; }
		}

		public override string Name
		{
			get { return Resources.RecentlyEditedTitle; }
		}
	}
}
