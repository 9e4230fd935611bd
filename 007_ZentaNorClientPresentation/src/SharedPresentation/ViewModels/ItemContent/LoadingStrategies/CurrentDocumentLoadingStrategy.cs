/*
 * Turns the echo info already held by the current-document item into a minimal DocumentInfo. It
 * stores that on the item and returns it as a one-element list, without calling the server.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.LoadingStrategies
{
    public class CurrentDocumentLoadingStrategy : BaseContentLoadingStrategy<StorageItemInfo>
    {
        private readonly INdFileExplorerAdapter adapter;
        private readonly ITaskFactoryHelper taskFactoryHelper;

        public CurrentDocumentLoadingStrategy(INdFileExplorerAdapter adapter, ITaskFactoryHelper taskFactoryHelper)
        {
            this.adapter = adapter;
            this.taskFactoryHelper = taskFactoryHelper;
        }

        public override bool CanProcess(ItemViewModel item) => item is CurrentDocumentItemViewModel;

        protected override Task<OperationResult<List<StorageItemInfo>>> InternalLoad(ItemViewModel item, LoadingMode mode,
            SortingInfo sortingInfo, string operationId) => taskFactoryHelper.StartNew(() =>
        {
            var documentItem = item as CurrentDocumentItemViewModel;
            
            var docEchoInfo = documentItem.CurrentDocumentEchoInfo;
            // create minimal DocumentInfo for details management
            documentItem.CurrentDocumentInfo = DocumentInfoHelpers.FromEchoInfoToDocumentInfo(docEchoInfo);

            // If the conversion yields null, the task result is null itself, not an empty list.
            return documentItem.CurrentDocumentInfo == null ? null :
                new List<StorageItemInfo> { documentItem.CurrentDocumentInfo }.ToOperationResult();
        });
    }
}
