/*
 * Loads the original and revised documents of a comparison as up to two entries. This happens only
 * in full-content mode; in any other mode the result is an empty list. Each document is fetched on
 * its own, and failures are logged and swallowed, so one bad id does not stop the other document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.LoadingStrategies
{
    public class CompareDocumentsLoadingStrategy : BaseContentLoadingStrategy<StorageItemInfo>
    {
        private readonly INdFileExplorerAdapter adapter;
        private readonly ITaskFactoryHelper taskFactoryHelper;
        private readonly IAuthenticationAdapter authenticationAdapter;
        private readonly IExceptionLogger exceptionLogger;

        public CompareDocumentsLoadingStrategy(IAuthenticationAdapter authenticationAdapter, INdFileExplorerAdapter adapter, ITaskFactoryHelper taskFactoryHelper, IExceptionLogger exceptionLogger)
        {
            this.authenticationAdapter = authenticationAdapter;
            this.adapter = adapter;
            this.taskFactoryHelper = taskFactoryHelper;
            this.exceptionLogger = exceptionLogger;
        }

        public override bool CanProcess(ItemViewModel item) => item is CompareDocumentsItemViewModel;

        protected override Task<OperationResult<List<StorageItemInfo>>> InternalLoad(ItemViewModel item, LoadingMode mode,
            SortingInfo sortingInfo, string operationId) => taskFactoryHelper.StartNew(() =>
        {
            var documents = new List<StorageItemInfo>();
            if (mode == LoadingMode.FullContent)
            {
                // The user id is used only to mark documents the current user has checked out.
                var userId = authenticationAdapter.GetAuthenticatedUserInfo()?.Id;
                var compareDocumentsData = (item as CompareDocumentsItemViewModel).CompareDocumentsData;
                RetrieveDocumentInfo(compareDocumentsData.OriginalDocumentId, userId, item.DocumentTypeFilter, documents);
                // When the original and revised ids match (ignoring case), the revised document is
                // skipped so the same document is not listed twice.
                if (!string.Equals(compareDocumentsData.OriginalDocumentId, compareDocumentsData.RevisedDocumentId, StringComparison.OrdinalIgnoreCase))
                {
                    RetrieveDocumentInfo(compareDocumentsData.RevisedDocumentId, userId, item.DocumentTypeFilter, documents);
                }
            }
            return documents.ToOperationResult();
        });

        /// <summary>
        /// Adds the document to the shared list, or adds nothing if the id is blank, the lookup
        /// yields no info, or the extension is filtered out.
        /// </summary>
        private void RetrieveDocumentInfo(string documentId, string userId, string documentTypeFilter, List<StorageItemInfo> documents)
        {
            try {
                if (string.IsNullOrWhiteSpace(documentId))
                {
                    return;
                }
                var documentInfo = adapter.GetDocumentInfo(documentId, null, OptionalAttributesHolder.CompareDocumentLoadingStrategyDocumentInfo, true, false, null).ToResult(null);
                if (documentInfo is null)
                {
                    return;
                }
                // Unlike the base e-mail check, this test is case-sensitive and needs an exact
                // match on each comma-separated part.
                if (!string.IsNullOrWhiteSpace(documentTypeFilter) && !documentTypeFilter.Split(',').Contains(documentInfo.Extension))
                {
                    return;
                }
                documentInfo.SelfCheckedout = string.Equals(userId, documentInfo.CheckedoutByUserId);
                documents.Add(documentInfo);
            }
            catch (Exception exception)
            {
                // Logging here instead of rethrowing keeps the outer load successful with whatever
                // was gathered.
                exceptionLogger.Handle(exception);
            }
        }
    }
}
