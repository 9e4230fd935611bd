/*
 * Works out and applies the changes that bring a local cache of predicted documents in line with a
 * list of server document infos. Cached entries and server items are matched by Identifier plus
 * Version, and each difference becomes a Delete, Download or EditMetaData activity.
 * DownloadDocument, UpdateDocumentMetaData and DeleteDocument perform those three kinds of change.
 * Each one keeps the file on disk (fileInfoHelper), its stored record
 * (localCachedDocumentsAdapter) and the messages on eventStream in step. Whether a document may be
 * cached depends on its echo setting and on a DLP flag built from the document flag plus the
 * enabled rules of its current version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Helpers;

namespace ZentaNor.Client.BusinessLogic
{
    public class PredictedDocumentsHelper : IPredictedDocumentsHelper
    {
        private readonly IFileCacheManager fileCacheManager;
        private readonly ILocalCachedDocumentsAdapter localCachedDocumentsAdapter;
        private readonly IFileInfoHelper fileInfoHelper;
        /// <summary>
        /// Carries the update and delete messages that report every change this class makes to the
        /// cache.
        /// </summary>
        private readonly IEventStream eventStream;
        private readonly IExceptionLogger exceptionLogger;


        public PredictedDocumentsHelper(IFileCacheManager fileCacheManager,
            ILocalCachedDocumentsAdapter localCachedDocumentsAdapter, IFileInfoHelper fileInfoHelper, IEventStream eventStream, IExceptionLogger exceptionLogger)
        {
            this.fileCacheManager = fileCacheManager;
            this.localCachedDocumentsAdapter = localCachedDocumentsAdapter;
            this.fileInfoHelper = fileInfoHelper;
            this.eventStream = eventStream;
            this.exceptionLogger = exceptionLogger;
        }

        /// <summary>
        /// Delete activities come first, in cachedDocuments order, followed by Download and
        /// EditMetaData activities in itemsToCache order. Example: cached (A,1) and (B,2), server
        /// items (A,1) allowed with a newer modified date and (C,1) allowed; the result is Delete
        /// B, Download A, Download C.
        /// </summary>
        public List<CacheDocumentActivityInfo> BuildCacheDocumentActivitiesCollection(List<LocalCachedDocumentInfo> cachedDocuments, List<DocumentInfo> itemsToCache)
        {
            var cacheDocumentActivityList = new List<CacheDocumentActivityInfo>();

            // A cached entry is dropped when the server list no longer has that identifier and
            // version, or when download is no longer allowed for it.
            foreach (var cachedDocument in cachedDocuments)
            {
                var itemToCache = itemsToCache.FirstOrDefault(i =>
                    i.Identifier == cachedDocument.Identifier && i.Version == cachedDocument.Version);
                if (itemToCache == null || !this.IsDownloadAllowed(itemToCache.IsEcho, GetCombinedDlpFlag(itemToCache)))
                {
                    cacheDocumentActivityList.Add(new CacheDocumentActivityInfo(cachedDocument, CacheDocumentActivityType.Delete));
                }
            }

            foreach (var itemToCache in itemsToCache)
            {
                var cachedDocument = cachedDocuments.FirstOrDefault(i =>
                    i.Identifier == itemToCache.Identifier && i.Version == itemToCache.Version);

                // A server item with no cached copy whose download is not allowed matches neither
                // branch, so it gets no activity.
                if (cachedDocument == null && IsDownloadAllowed(itemToCache.IsEcho, GetCombinedDlpFlag(itemToCache)))
                {
                    cacheDocumentActivityList.Add(new CacheDocumentActivityInfo(ConvertDocumentInfoToLocalCachedDocument(itemToCache), CacheDocumentActivityType.Download));
                }
                else if (cachedDocument != null && !cacheDocumentActivityList.Any(i =>
                             i.LocalCachedDocumentInfo == cachedDocument &&
                             i.CacheDocumentActivityType == CacheDocumentActivityType.Delete))
                {
                    // Stale content needs a full download, which also refreshes the metadata, so
                    // the metadata check runs only when the content is current.
                    if (!CheckContentIsActual(cachedDocument, itemToCache))
                    {
                        cacheDocumentActivityList.Add(new CacheDocumentActivityInfo(ConvertDocumentInfoToLocalCachedDocument(itemToCache), CacheDocumentActivityType.Download));
                    }
                    else if (!CheckMetaDataIsActual(cachedDocument, itemToCache))
                    {
                        cacheDocumentActivityList.Add(new CacheDocumentActivityInfo(ConvertDocumentInfoToLocalCachedDocument(itemToCache), CacheDocumentActivityType.EditMetaData));
                    }
                }
            }

            return cacheDocumentActivityList;
        }

        public void RegisterUpdateCacheDocumentActivity(CacheDocumentActivityInfo cacheDocumentActivityInfo)
        {
            // The flag on the message is true only for Download activities; Delete and
            // EditMetaData register as false.
            this.eventStream.Push(new CachedDocumentUpdateInfoMessage(cacheDocumentActivityInfo.LocalCachedDocumentInfo, cacheDocumentActivityInfo.CacheDocumentActivityType == CacheDocumentActivityType.Download));
        }

        public void DeleteDocument(LocalCachedDocumentInfo document)
        {
            // Passing the stored LocalFileName skips the path lookup in the private overload. A
            // blank name still falls back to that lookup.
            this.DeleteDocument(document.LocalFileName, document.UserId, document.EnvelopId, document.Identifier, document.Version);
        }

        public void UpdateDocumentMetaData(LocalCachedDocumentInfo itemToUpdate)
        {
            // The record is saved again under the file name already on record, so only the
            // metadata changes and the file stays where it is.
            var existingDocument = this.localCachedDocumentsAdapter.GetDocumentInfo(itemToUpdate.Identifier, itemToUpdate.Version);
            this.localCachedDocumentsAdapter.SaveCachedDocument(existingDocument.LocalFileName, itemToUpdate);
        }

        public bool DownloadDocument(LocalCachedDocumentInfo itemToDownload, CancellationToken cancellationToken)
        {
            // If cancellation is already requested, only a delete message goes out. No file or
            // record is touched, and the result is false.
            if (cancellationToken.IsCancellationRequested)
            {
                this.eventStream.Push(new CachedDocumentDeleteMessage(itemToDownload.Identifier, itemToDownload.Version));
                return false;
            }

            var isDocumentUpdated = false;
            try
            {
                var downLoadResult = fileCacheManager.DownloadPredictedDocument(itemToDownload, cancellationToken);
                if (downLoadResult.IsSuccessful)
                {
                    var existingDocument =
                        this.localCachedDocumentsAdapter.GetDocumentInfo(itemToDownload.Identifier,
                            itemToDownload.Version);
                    // An older file saved for the same identifier and version is removed before
                    // the new record is written, so no file is left without a record.
                    if (existingDocument != null && this.fileInfoHelper.Exists(existingDocument.LocalFileName))
                    {
                        ExceptionHelper.SafeRetryIfFileLocked(() =>
                            this.fileInfoHelper.Delete(existingDocument.LocalFileName), 3);
                    }

                    // The new record points at downLoadResult.Result instead of the old file name.
                    // If this save throws, isDocumentUpdated stays false and the catch block
                    // removes the entry.
                    this.localCachedDocumentsAdapter.SaveCachedDocument(downLoadResult.Result, itemToDownload);
                    isDocumentUpdated = true;
                }
                else
                {
                    // Passing an empty file name makes the private DeleteDocument look up the
                    // stored path. If nothing is stored, it does nothing.
                    this.DeleteDocument(string.Empty, itemToDownload.UserId, itemToDownload.EnvelopId, itemToDownload.Identifier, itemToDownload.Version);
                }
            }
            catch (Exception e)
            {
                this.exceptionLogger.Log(e, true, false);
                this.DeleteDocument(string.Empty, itemToDownload.UserId, itemToDownload.EnvelopId, itemToDownload.Identifier, itemToDownload.Version);
            }
            finally
            {
                // Inside finally, the update message goes out only after a successful save. Failed
                // or thrown downloads have already pushed a delete message through DeleteDocument.
                if (isDocumentUpdated)
                {
                    this.eventStream.Push(new CachedDocumentUpdateInfoMessage(itemToDownload, false));
                }
            }

            return isDocumentUpdated;
        }

        /// <summary>
        /// Uses the version whose Number equals documentInfo.Version and maps each enabled rule id
        /// through DlpRulesHelper.TryGetRule. The result is OR-ed into DLPFlag. Example: DLPFlag 1
        /// with parsed rules 2 and 4 gives 7. Any null along the chain adds 0.
        /// </summary>
        private int GetCombinedDlpFlag(DocumentInfo documentInfo)
        {
            var enabledRules = documentInfo.Versions?.Versions?.FirstOrDefault(version => version.Number == documentInfo.Version)?.DlpPolicy?.Rules?.Where(ruleModel => ruleModel.Enabled).Select(ruleModel =>
            {
                DlpRulesHelper.TryGetRule(ruleModel.Id, out DlpRules parsedValue);
                return (int)parsedValue;
            }).ToList();

            return documentInfo.DLPFlag | (enabledRules != null ? enabledRules.Aggregate(0, (result, nextElement) => result | nextElement) : 0);
        }

        private bool CheckContentIsActual(LocalCachedDocumentInfo cachedInfo, DocumentInfo documentInfo)
        {
            // ModifiedDate must hold a tick count written as text, in the form that
            // ConvertDocumentInfoToLocalCachedDocument produces.
            var cachedModifiedDate = new DateTime(long.Parse(cachedInfo.ModifiedDate), DateTimeKind.Utc);
            var actualModifiedDate = documentInfo.Versions.Versions.SingleOrDefault(x => x.Number == cachedInfo.Version)
                ?.Modified;

            // Content counts as current when the server's modified time is no later than the
            // cached one. DateTime.Compare looks only at ticks, so the Kind set on the parsed
            // value does not affect the result.
            return DateTime.Compare(actualModifiedDate.Value, cachedModifiedDate) <= 0;
        }


        /// <summary>
        /// Returns true only if every listed field equals its server counterpart. Any single
        /// difference, including a missing server version compared with a non-null cached label or
        /// extension, leads to EditMetaData. object.Equals compares boxed value types by value.
        /// </summary>
        private bool CheckMetaDataIsActual(LocalCachedDocumentInfo cachedInfo, DocumentInfo documentInfo)
        {
            var actualVersion = documentInfo.Versions.Versions.SingleOrDefault(x => x.Number == cachedInfo.Version);
            if (string.Equals(cachedInfo.DocumentName, documentInfo.Name))
            {
                if (object.Equals(cachedInfo.VersionLabel, actualVersion?.Label))
                {
                    if (object.Equals(cachedInfo.VersionExtension, actualVersion?.Ext)
                        && object.Equals(cachedInfo.DlpFlag, documentInfo.DLPFlag)
                        && object.Equals(cachedInfo.CreatedBy, documentInfo.CreatedBy))
                    {
                        if (object.Equals(cachedInfo.IsOfficialVersion, actualVersion?.Official)
                            && object.Equals(cachedInfo.RepositoryId, documentInfo.RepositoryId))
                        {
                            if (object.Equals(cachedInfo.CabinetId, documentInfo?.CabinetId))
                            {
                                if (object.Equals(cachedInfo.VersionsCount, documentInfo?.VersionsCount))
                                {
                                    if (object.Equals(cachedInfo.LatestVersionString, documentInfo?.LatestVersionLabel))
                                    {
                                        if (object.Equals(cachedInfo.ContentServerSupported, documentInfo?.ContentServerSupported)
                                            && object.Equals(cachedInfo.MipPolicyName, documentInfo.MipPolicyName)
                                            && object.Equals(cachedInfo.MipRules, documentInfo.MipFlag)
                                            && object.Equals(cachedInfo.Checksum, documentInfo.Checksum)
                                            && object.Equals(cachedInfo.ChecksumAlgorithm, documentInfo.ChecksumAlgorithm))
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Download is allowed only when the echo setting is true and none of the AllowCached,
        /// NoEcho and NoDownload flags is set in the combined value.
        /// </summary>
        private bool IsDownloadAllowed(bool isEchoAllowed, int dlpFlagItnValue)
        {
            var dlpRulesEnum = (DlpRules)dlpFlagItnValue;

            return !dlpRulesEnum.HasFlag(DlpRules.AllowCached)
                && !dlpRulesEnum.HasFlag(DlpRules.NoEcho)
                && !dlpRulesEnum.HasFlag(DlpRules.NoDownload)
                && isEchoAllowed;
        }

        /// <summary>
        /// documentId receives the envelope id. When no file name is given and none is stored, the
        /// method returns without removing the record or pushing a message.
        /// </summary>
        private void DeleteDocument(string fileName, string userId, string documentId, string documentIdentifier, int version)
        {
            var fileForDeleting = string.IsNullOrWhiteSpace(fileName)
                ? this.localCachedDocumentsAdapter.GetDocumentInfo(documentIdentifier, version)?.LocalFileName
                : fileName;

            if (!string.IsNullOrWhiteSpace(fileForDeleting))
            {
                if (this.fileInfoHelper.Exists(fileForDeleting))
                {
                    // The file is deleted through SafeRetryIfFileLocked with an argument of 3, as
                    // DownloadDocument also does.
                    ExceptionHelper.SafeRetryIfFileLocked(() => this.fileInfoHelper.Delete(fileForDeleting), 3);
                }

                this.localCachedDocumentsAdapter.DeleteCachedDocument(userId, documentId, documentIdentifier, version);
                this.eventStream.Push(new CachedDocumentDeleteMessage(documentIdentifier, version));
            }
        }

        /// <summary>
        /// Builds a cache record from the server item and the version matching its own Version.
        /// When that version is absent, label, extension, modified date and checksum stay null and
        /// IsOfficialVersion is false.
        /// </summary>
        private LocalCachedDocumentInfo ConvertDocumentInfoToLocalCachedDocument(DocumentInfo documentInfo)
        {
            var actualVersion = documentInfo.Versions.Versions.SingleOrDefault(x => x.Number == documentInfo.Version);

            return new LocalCachedDocumentInfo
            {
                Identifier = documentInfo.Identifier,
                EnvelopId = documentInfo.Id,
                DocumentName = documentInfo.Name,
                Version = documentInfo.Version,
                VersionLabel = actualVersion?.Label,
                VersionExtension = actualVersion?.Ext,
                ModifiedDate = actualVersion?.Modified.Ticks.ToString(),
                DlpFlag = documentInfo.DLPFlag,
                CreatedBy = documentInfo.CreatedBy,
                IsOfficialVersion = actualVersion?.Official ?? default,
                RepositoryId = documentInfo.RepositoryId,
                CabinetId = documentInfo.CabinetId,
                VersionsCount = documentInfo.VersionsCount,
                LatestVersionLabel = documentInfo.LatestVersionLabel,
                ContentServerSupported = documentInfo.ContentServerSupported,
                MipPolicyName = documentInfo.MipPolicyName,
                MipRules = documentInfo.MipFlag,
                Checksum = actualVersion?.Checksum,
                ChecksumAlgorithm = actualVersion?.ChecksumAlgorithm
            };
        }
    }
}
