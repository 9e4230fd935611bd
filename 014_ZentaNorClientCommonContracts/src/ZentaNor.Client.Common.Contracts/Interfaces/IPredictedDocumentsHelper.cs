/*
 * Operations for a local cache of predicted documents. They build activity records from the cached
 * entries and the items to cache, register update activities, refresh metadata and delete
 * documents. Downloading accepts a CancellationToken and reports success as a bool.
 */
using System.Collections.Generic;
using System.Threading;

using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IPredictedDocumentsHelper
    {


        List<CacheDocumentActivityInfo> BuildCacheDocumentActivitiesCollection(
            List<LocalCachedDocumentInfo> cachedDocuments, List<DocumentInfo> itemsToCache);


        void RegisterUpdateCacheDocumentActivity(CacheDocumentActivityInfo cacheDocumentActivityInfo);


        void UpdateDocumentMetaData(LocalCachedDocumentInfo itemToUpdate);


        /// <returns>true if file was downloaded successfully, otherwise false</returns>
        bool DownloadDocument(LocalCachedDocumentInfo itemToDownload, CancellationToken cancellationToken);


        void DeleteDocument(LocalCachedDocumentInfo document);
    }
}
