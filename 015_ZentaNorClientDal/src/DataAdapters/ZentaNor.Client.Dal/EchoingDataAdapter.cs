/*
 * Persists and reads per-user records of local document copies, keyed by local file path, together
 * with a shared per-document record, its profile attribute rows and a per-version policy record,
 * and converts them to contract objects. Most public methods resolve a fresh unit of work from the
 * injection container, dispose it on return, and group multi-repository writes inside its
 * transaction scope. Single-record edits go through private helpers that load one record, apply a
 * caller-supplied action and update it; the two per-file helpers do this while holding a shared
 * lock object. Per-user lookups load by file path and then discard a record whose stored user
 * differs from the caller. Echo permission is recomputed from a nullable cabinet setting and DLP
 * rule bits whenever a record is saved or its echo properties are updated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.COM.States;
using ZentaNor.Client.Dal.Entities;
using ZentaNor.Client.Dal.Enums;
using ZentaNor.Client.Dal.Helpers;
using ZentaNor.Decorators.Contract;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Rest.Contracts.Enums.V1;
using Newtonsoft.Json;
using DocumentInfo = ZentaNor.Client.Common.Contracts.Models.DocumentInfo;
using ProfileAttribute = ZentaNor.Client.Common.Contracts.Models.ProfileAttribute;
using DLPRules = ZentaNor.Rest.Contracts.Enums.V2.DlpRules;

namespace ZentaNor.Client.Dal
{
    /// <summary>
    /// Implements IEchoingDataAdapter over a unit of work resolved per call, so no database session
    /// or entity is held between calls; the only instance state is the container, the event stream
    /// and the lock object.
    /// </summary>
    public class EchoingDataAdapter : IEchoingDataAdapter
    {
        /// <summary>
        /// Source of a new IUnitOfWork for each operation; every resolved instance is wrapped in
        /// using, so its lifetime ends with the method that resolved it.
        /// </summary>
        private readonly IInjectionContainer container;
        /// <summary>
        /// Receives a DocumentAccessedMessage from UpdateAccessed; no other method in this class
        /// pushes to it.
        /// </summary>
        private readonly IEventStream eventStream;
        /// <summary>
        /// Held by both UpdateDocumentEchoInfoEntity overloads so their read-modify-update of a
        /// per-user record does not interleave across threads sharing this instance; the other
        /// write paths run without it.
        /// </summary>
        private readonly object locker = new object();

        public EchoingDataAdapter(IInjectionContainer container, IEventStream eventStream)
        {
            this.container = container;
            this.eventStream = eventStream;
        }

        #region Public Methods
        [TraceLogCall]
        public DocumentEchoInfo Read(string userId, string fileName)
        {
            using var unitOfWork = container.Resolve<IUnitOfWork>();

            // Both levels are listed because the DTO conversion below runs with its default flags,
            // which read the shared record and its ProfileAttributes.
            var includeSelectors = new List<Expression<Func<DocumentEchoInfoEntity, object>>>()
            {
                i => i.NdDocumentEchoInfoEntity,
                i => i.NdDocumentEchoInfoEntity.ProfileAttributes
            };

            var userDocumentEchoInfo = GetUserDocumentEchoInfo(unitOfWork, userId, fileName, includeSelectors);
            return userDocumentEchoInfo == null ? null : GetDocumentEchoInfoDto(userDocumentEchoInfo);
        }

        [TraceLogCall]
        public DocumentEchoInfo ReadByLocalFileName(string filePath)
        {
            using var unitOfWork = container.Resolve<IUnitOfWork>();

            // The nested include brings in the attribute list so the converted result carries a
            // populated ProfileAttributes array.
            var echoInfo = unitOfWork.DocumentEchoInfoRepository.Include(i => i.NdDocumentEchoInfoEntity)
                                                                .Include(i => i.NdDocumentEchoInfoEntity.ProfileAttributes)
                                                                .GetById(filePath);
            return echoInfo == null ? null : GetDocumentEchoInfoDto(echoInfo);
        }

        [TraceLogCall]
        public DocumentEchoInfo ReadByLocalFileNameWithoutNestedProperties(string filePath)
        {
            using var unitOfWork = container.Resolve<IUnitOfWork>();

            return unitOfWork.DocumentEchoInfoRepository.GetById(filePath)
                             .NullCheck(info => GetDocumentEchoInfoDto(info, false), null);
        }

        [TraceLogCall]
        public DocumentEchoInfo UpdateState(string userId, string fileName, EchoingFileState state)
        {
            var updatedEchoInfoEntity = UpdateDocumentEchoInfoEntity(userId, fileName, echoInfoEntity => echoInfoEntity.State = (FileState)state,
                                                                     new List<Expression<Func<DocumentEchoInfoEntity, object>>>()
                                                                     {
                                                                         i => i.NdDocumentEchoInfoEntity,
                                                                         i => i.NdDocumentEchoInfoEntity.ProfileAttributes
                                                                     });

            return updatedEchoInfoEntity == null ? null : GetDocumentEchoInfoDto(updatedEchoInfoEntity);
        }

        [TraceLogCall]
        public DocumentEchoInfo UpdateEchoProperties(string userId, string fileName, EchoingFileState state, int dlpRulesFlag,
                                                     bool? isEcho, long writeTiks, StampLocation? stampLocation, 
                                                     DateTime? accessedDate,  bool? contentServerSupported, int[] latestVersionLabel)
        {
            using (var unitOfWork = container.Resolve<IUnitOfWork>())
            {
                // The shared record is included because its DLPRules, LatestVersionLabel and
                // ContentServerSupported are set below and it is written back in the same
                // transaction scope.
                var includeSelectors = new List<Expression<Func<DocumentEchoInfoEntity, object>>>
                                          {
                                              i => i.NdDocumentEchoInfoEntity
                                          };

                var echoInfoEntity = GetUserDocumentEchoInfo(unitOfWork, userId, fileName, includeSelectors);
                if (echoInfoEntity != null)
                {
                    echoInfoEntity.State = (FileState)state;
                    echoInfoEntity.NdDocumentEchoInfoEntity.DLPRules = dlpRulesFlag;
                    echoInfoEntity.NdDocumentEchoInfoEntity.LatestVersionLabel = latestVersionLabel;
                    // Example: isEcho null with dlpRulesFlag 0 gives true; isEcho false gives
                    // false whatever the flags hold.
                    echoInfoEntity.IsEcho = CheckEchoingIsAllowed(isEcho, dlpRulesFlag);
                    echoInfoEntity.WriteTimeTicks = writeTiks;
                    // A null accessedDate keeps the stored access time rather than clearing it;
                    // the two checks below treat their nullable arguments the same way.
                    if (accessedDate.HasValue)
                    {
                        echoInfoEntity.Accessed = accessedDate.Value;
                    }

                    if (stampLocation.HasValue)
                    {
                        // The contract StampLocation is cast to the storage enum by numeric value,
                        // so both enums must keep matching values.
                        echoInfoEntity.ConflictedStampLocation = (Dal.Enums.ConflictedStampLocation)stampLocation.Value;
                    }
                    
                    if (contentServerSupported.HasValue)
                    {
                        echoInfoEntity.NdDocumentEchoInfoEntity.ContentServerSupported = contentServerSupported.Value;
                    }

                    // The shared record is written before the per-user record, both inside the
                    // unit of work's transaction scope.
                    unitOfWork.PerformInTransactionScope(() =>
                                                              {
                                                                  unitOfWork.NdDocumentEchoInfoRepository.Update(echoInfoEntity.NdDocumentEchoInfoEntity);
                                                                  unitOfWork.DocumentEchoInfoRepository.Update(echoInfoEntity);
                                                              });
                }

                return echoInfoEntity == null ? null : GetDocumentEchoInfoDto(echoInfoEntity);
            }
        }

        [TraceLogCall]
        public void UpdateVersionLabel(string documentId, int versionNumber, string userId, string versionLabel,int[] latestVersionLabel = null)
        {
            using var unitOfWork = container.Resolve<IUnitOfWork>();
            
            // Includes the shared record because the loop below writes LatestVersionLabel onto it.
            var echoInfoEntities = unitOfWork.DocumentEchoInfoRepository.Include(info => info.NdDocumentEchoInfoEntity)
                                             .Get(info => info.DocumentId == documentId
                                                          && info.UserId == userId);
            // Loaded without the include, since only the per-user VersionLabel is changed on these
            // records.
            var versionEntities = unitOfWork.DocumentEchoInfoRepository.Get(info => info.DocumentId == documentId
                                                                                    && info.UserId == userId && info.Version == versionNumber);
            unitOfWork.PerformInTransactionScope(() =>
            {
                // With the default null latestVersionLabel the shared records are left untouched
                // and only the per-version labels are written.
                if (latestVersionLabel != null)
                {
                    foreach (var echoInfoEntity in echoInfoEntities)
                    {
                        echoInfoEntity.NdDocumentEchoInfoEntity.LatestVersionLabel = latestVersionLabel;
                        unitOfWork.NdDocumentEchoInfoRepository.Update(echoInfoEntity.NdDocumentEchoInfoEntity);
                    }
                }

                foreach (var versionEntity in versionEntities)
                {
                    versionEntity.VersionLabel = versionLabel;
                    unitOfWork.DocumentEchoInfoRepository.Update(versionEntity);
                }
            });
        }

        [TraceLogCall]
        public NdDocumentEchoInfo UpdateProfileAttributes(string id, List<ProfileAttribute> attributes)
        {
            NdDocumentEchoInfoEntity ndDocumentEchoInfoEntity;
            using (var unitOfWork = container.Resolve<IUnitOfWork>())
            {
                ndDocumentEchoInfoEntity = unitOfWork.NdDocumentEchoInfoRepository.GetById(id);
                if (ndDocumentEchoInfoEntity == null)
                {
                    return null;
                }

                // Each new attribute entity carries id as its DocumentId, the same key the
                // DeleteMany below matches on.
                ndDocumentEchoInfoEntity.ProfileAttributes = GetListOfProfileAttributeEntities(attributes, id);

                unitOfWork.PerformInTransactionScope(() =>
                                                          {
                                                              unitOfWork.NdProfileAttributeRepository.DeleteMany(i => i.DocumentId == id);
                                                              unitOfWork.NdProfileAttributeRepository.InsertMany(ndDocumentEchoInfoEntity.ProfileAttributes);
                                                              unitOfWork.NdDocumentEchoInfoRepository.Update(ndDocumentEchoInfoEntity);
                                                          });
            }

            // Converted after the unit of work is disposed, from the in-memory entity that already
            // holds the attributes just assigned.
            return GetNdDocumentEchoInfoDto(ndDocumentEchoInfoEntity);
        }

        [TraceLogCall]
        public void UpdateCreatedBy(string id, int version, string createdBy)
        {
            using var unitOfWork = container.Resolve<IUnitOfWork>();
            // Materialised with ToList so the emptiness check and the loop inside the transaction
            // scope work on one snapshot of the matching records.
            var docRecords = unitOfWork.DocumentEchoInfoRepository.Get(info => info.DocumentId == id && info.Version == version
                                                                                                       && string.IsNullOrEmpty(info.CreatedBy))
                                       .ToList();
            if (!docRecords.Any())
            {
                return;
            }

            unitOfWork.PerformInTransactionScope(() =>
                                                      {
                                                          foreach (var echoInfoEntity in docRecords)
                                                          {
                                                              echoInfoEntity.CreatedBy = createdBy;
                                                              unitOfWork.DocumentEchoInfoRepository.Update(echoInfoEntity);
                                                          }
                                                      });
        }

        [TraceLogCall]
        public void UpdateLastModified(string userId, string fileName, EchoingFileState state, DateTime lastModified, long writeTicks)
        {
            UpdateDocumentEchoInfoEntity(userId, fileName, echoInfoEntity => {
                                                                                 echoInfoEntity.State = (FileState)state;
                                                                                 echoInfoEntity.Modified = lastModified;
                                                                                 echoInfoEntity.WriteTimeTicks = writeTicks;
                                                                             });
        }
        
        [TraceLogCall]
        public void UpdateMatchChecksum(string userId, string fileName, string matchChecksum)
        {
            UpdateDocumentEchoInfoEntity(userId, fileName, echoInfoEntity => { echoInfoEntity.MatchChecksum = matchChecksum; });
        }

        [TraceLogCall]
        public void UpdateWriteTimeTicks(string userId, string fileName, long writeTicks)
        {
            UpdateDocumentEchoInfoEntity(userId, fileName, echoInfoEntity => { echoInfoEntity.WriteTimeTicks = writeTicks; });
        }

        [TraceLogCall]
        public void UpdateBackupWriteTicks(string userId, string fileName, long backupWriteTicks, string backupPath)
        {
            UpdateDocumentEchoInfoEntity(userId, fileName, echoInfoEntity => {
                                                                                 echoInfoEntity.BackupWriteTicks = backupWriteTicks;
                                                                                 echoInfoEntity.BackupFileName = backupPath;
                                                                             });
        }

        [TraceLogCall]
        public void UpdateAccessed(string userId, string fileName, DateTime accessed)
        {
            UpdateDocumentEchoInfoEntity(userId, fileName, echoInfoEntity => {
                                                                                 echoInfoEntity.Accessed = accessed;
                                                                                 eventStream.Push(new DocumentAccessedMessage
                                                                                                  {
                                                                                                      UserId = echoInfoEntity.UserId,
                                                                                                      DocumentId = echoInfoEntity.DocumentId,
                                                                                                      Version = echoInfoEntity.Version,
                                                                                                      VersionLabel = echoInfoEntity.VersionLabel
                                                                                                  });
                                                                             });
        }

        [TraceLogCall]
        public void SaveConflictedStampLocation(string userId, string fileName, StampLocation conflictedStampLocation)
        {
            var conflictedStampLocationEntity = (Dal.Enums.ConflictedStampLocation)conflictedStampLocation;
            UpdateDocumentEchoInfoEntity(userId, fileName,
                                         (echoInfoEntity) => { echoInfoEntity.ConflictedStampLocation = conflictedStampLocationEntity; });
        }

        [TraceLogCall]
        public DocumentEchoInfo Save(string userId, string fileName, DocumentInfo info, EchoingFileState state,
                                     long? writeTicks = null, bool isLockedByIndependentProcess = false)
        {
            Guard.ArgumentNotNullOrEmpty(userId, userId);
            Guard.ArgumentNotNullOrEmpty(info.Id, info.Id);
            Guard.NotZero(() => info.Version, info.Version);

            using var unitOfWork = container.Resolve<IUnitOfWork>();

            // A null result means no record at this path for this user; only then are path,
            // document and user set and the stamp location started at None, so an existing record
            // keeps its identity and stamp location.
            var echoInfoEntity = GetUserDocumentEchoInfo(unitOfWork, userId, fileName);
            if (echoInfoEntity == null)
            {
                echoInfoEntity = new DocumentEchoInfoEntity
                                 {
                                     LocalFileName = fileName,
                                     DocumentId = info.Id,
                                     UserId = userId,
                                     ConflictedStampLocation = Dal.Enums.ConflictedStampLocation.None
                                 };
            }

            echoInfoEntity.State = (FileState)state;
            // Modified falls back to the current local time when the document has no LastModified;
            // Accessed is reset to now on every save.
            echoInfoEntity.Modified = info.LastModified ?? DateTime.Now;
            echoInfoEntity.Accessed = DateTime.Now;
            echoInfoEntity.Version = info.Version;
            echoInfoEntity.VersionLabel = info.VersionLabel;
            echoInfoEntity.CreatedBy = info.CreatedBy;
            echoInfoEntity.IsOfficialVersion = info.IsOfficialVersion;
            // Example: info.IsEcho true with a DLPFlag that has the NoEcho bit set stores IsEcho
            // false.
            echoInfoEntity.IsEcho = CheckEchoingIsAllowed(info.IsEcho, info.DLPFlag);
            // Reuses the stored shared record for the document when present, otherwise a new one;
            // in both cases its fields and attribute list are overwritten from info.
            echoInfoEntity.NdDocumentEchoInfoEntity = UpdateNdDocumentProperties(info,
                                                                                 unitOfWork.NdDocumentEchoInfoRepository.GetById(info.Id));
            // Returns the stored policy record for this document and version or a new unsaved one,
            // with name and rules refreshed from info; it is persisted by the Upsert below.
            echoInfoEntity.MipInfoEntity = GetOrCreateMipPolicyEntityForDocument(info, unitOfWork);
            echoInfoEntity.MatchChecksum = info.Checksum;

            // Without writeTicks an existing record keeps its write ticks and a new record keeps
            // the property's default value.
            if (writeTicks.HasValue)
            {
                echoInfoEntity.WriteTimeTicks = writeTicks.Value;
            }
            // This path can set the independent-process lock but cannot clear it: once true it
            // stays true here, and only UpdateIndependentProcessLocker can reset it.
            if (!echoInfoEntity.IsLockedByIndependentProcess)
            {
                echoInfoEntity.IsLockedByIndependentProcess = isLockedByIndependentProcess;
            }

            // Attribute rows for the document are deleted and reinserted from the freshly built
            // list, then the shared, policy and per-user records are upserted, the per-user record
            // last.
            unitOfWork.PerformInTransactionScope(() =>
                                                      {
                                                          unitOfWork.NdProfileAttributeRepository.DeleteMany(i=>i.DocumentId == info.Id);
                                                          unitOfWork.NdProfileAttributeRepository.InsertMany(echoInfoEntity.NdDocumentEchoInfoEntity.ProfileAttributes);
                                                          unitOfWork.NdDocumentEchoInfoRepository.Upsert(echoInfoEntity.NdDocumentEchoInfoEntity);
                                                          unitOfWork.MipPolicyInfoRepository.Upsert(echoInfoEntity.MipInfoEntity);
                                                          unitOfWork.DocumentEchoInfoRepository.Upsert(echoInfoEntity);
                                                      });

            // Converted from the in-memory entity with default flags, so the result includes the
            // shared record and its new attributes.
            return GetDocumentEchoInfoDto(echoInfoEntity);
        }

        [TraceLogCall]
        public void Delete(string userId, string fileName)
        {
            using var unitOfWork = container.Resolve<IUnitOfWork>();

            var echoInfo = GetUserDocumentEchoInfo(unitOfWork, userId, fileName);

            if (echoInfo != null)
            {
                unitOfWork.PerformInTransactionScope(() =>
                                                          {
                                                              unitOfWork.DocumentEchoInfoRepository.Delete(echoInfo.LocalFileName);
                                                              
                                                              if (echoInfo.MipInfoEntity != null)
                                                              {
                                                                  // Looks for a cached-document row of this user whose
                                                                  // EnvelopId equals the document id and whose version
                                                                  // matches; the policy record is deleted only when no
                                                                  // such row exists.
                                                                  bool isMipPolicyExists = unitOfWork.LocalCachedDocumentsRepository
                                                                                                     .Any(i => i.UserId == userId
                                                                                                               && i.EnvelopId == echoInfo.DocumentId
                                                                                                               && i.Version == echoInfo.Version);
                                                                  if (!isMipPolicyExists)
                                                                  {
                                                                      unitOfWork.MipPolicyInfoRepository.Delete(echoInfo.MipInfoEntity.Id);
                                                                  }
                                                              }

                                                              // Checked after the per-user delete above, so the
                                                              // shared record and its attribute rows stay while
                                                              // any user still has a record for the document.
                                                              if (!unitOfWork.DocumentEchoInfoRepository.Any(info => info.DocumentId == echoInfo.DocumentId))
                                                              {
                                                                  unitOfWork.NdDocumentEchoInfoRepository.Delete(echoInfo.DocumentId);
                                                                  unitOfWork.NdProfileAttributeRepository.DeleteMany(i => i.DocumentId == echoInfo.DocumentId);
                                                              }
                                                          });
            }
        }

        [TraceLogCall]
        public IEnumerable<DocumentEchoInfo> ReadByIdAndVersion(string userId, string id, int version)
        {
            using var unitOfWork = container.Resolve<IUnitOfWork>();

            return unitOfWork.DocumentEchoInfoRepository.Include(info => info.NdDocumentEchoInfoEntity)
                             .Include(info => info.NdDocumentEchoInfoEntity.ProfileAttributes)
                             .Get(info => info.DocumentId == id && info.UserId == userId && info.Version == version)
                             .Select(info => GetDocumentEchoInfoDto(info))
                             .ToList();
        }

        [TraceLogCall]
        public IEnumerable<DocumentEchoInfo> ReadById(string userId, string id)
        {
            using var unitOfWork = container.Resolve<IUnitOfWork>();

            return unitOfWork.DocumentEchoInfoRepository.Include(info => info.NdDocumentEchoInfoEntity)
                             .Include(info => info.NdDocumentEchoInfoEntity.ProfileAttributes)
                             .Get(info => info.DocumentId == id && info.UserId == userId)
                             .Select(info => GetDocumentEchoInfoDto(info))
                             .ToList();
        }

        [TraceLogCall]
        public IEnumerable<DocumentEchoInfo> ReadAllWithoutNestedProperties(string userId, params EchoingFileState[] states)
        {
            // Converted first so the query compares against the stored FileState values rather
            // than the contract enum.
            var echoingFileStateEntities = ConvertToEchoingFileStateEntity(states);

            using var unitOfWork = container.Resolve<IUnitOfWork>();

                return unitOfWork.DocumentEchoInfoRepository
                                 .Get(info => info.UserId == userId && echoingFileStateEntities.Contains(info.State))
                                 .Select(infoEntity => GetDocumentEchoInfoDto(infoEntity, false))
                                 .ToList();
        }

        [TraceLogCall]
        public IEnumerable<DocumentEchoInfo> ReadExpiredFilesWithoutNestedProperties(string userId, DateTime notEchoDocumentsExpiredDate,
                                                                                      DateTime echoDocumentsExpiredDate,
                                                                                      params EchoingFileState[] states)
        {
            // Both dates are turned into UTC ticks to match AccessedUtcTicks; ToUniversalTime
            // treats a date whose Kind is Unspecified as local time.
            var notEchoDocumentsUtcTicks = notEchoDocumentsExpiredDate.ToUniversalTime().Ticks;
            var echoDocumentsUtcTicks = echoDocumentsExpiredDate.ToUniversalTime().Ticks;
            var echoingFileStateEntities = ConvertToEchoingFileStateEntity(states);
            using var unitOfWork = container.Resolve<IUnitOfWork>();
            {

                return unitOfWork.DocumentEchoInfoRepository.Get(info => info.UserId == userId
                                                                         && info.AccessedUtcTicks < (info.IsEcho
                                                                             ? echoDocumentsUtcTicks
                                                                             : notEchoDocumentsUtcTicks)
                                                                         && echoingFileStateEntities.Contains(info.State))
                                 .Select(infoEntity => GetDocumentEchoInfoDto(infoEntity, false))
                                 .ToList();
            }
        }

        [TraceLogCall]
        public DateTime GetMinAccessed(string userId, params EchoingFileState[] states)
        {
            var echoingFileStateEntities = ConvertToEchoingFileStateEntity(states);

            using var unitOfWork = container.Resolve<IUnitOfWork>();
            // The cast to long? makes Min return null on an empty sequence instead of throwing,
            // which is how the no-match case reaches DateTime.MaxValue.
            var accessed = unitOfWork.DocumentEchoInfoRepository.Get(info => info.UserId == userId && echoingFileStateEntities.Contains(info.State))
                                     .Min(info => (long?)info.AccessedUtcTicks);
            {
                // Stored ticks are read as UTC and converted to local time, matching the local
                // times other methods here store.
                return accessed.HasValue ? new DateTime(accessed.Value, DateTimeKind.Utc).ToLocalTime() : DateTime.MaxValue;
            }
        }

        [TraceLogCall]
        public NdDocumentEchoInfo GetNdDocument(string id)
        {
            using var unitOfWork = container.Resolve<IUnitOfWork>();

            var documentInfo = unitOfWork.NdDocumentEchoInfoRepository.GetById(id);
            return documentInfo == null ? null : GetNdDocumentEchoInfoDto(documentInfo, false);
        }

        [TraceLogCall]
        public void SaveNdDocument(DocumentInfo info)
        {
            using var unitOfWork = container.Resolve<IUnitOfWork>();

            var documentInfo = unitOfWork.NdDocumentEchoInfoRepository.GetById(info.Id);

            if (documentInfo != null)
            {
                unitOfWork.PerformInTransactionScope(() => {
                                                               // UpdateNdDocumentProperties mutates documentInfo in
                                                               // place and rebuilds its ProfileAttributes list,
                                                               // which the InsertMany below then writes.
                                                               UpdateNdDocumentProperties(info, documentInfo);
                                                               unitOfWork.NdProfileAttributeRepository.DeleteMany(i => i.DocumentId == info.Id);
                                                               unitOfWork.NdProfileAttributeRepository.InsertMany(documentInfo.ProfileAttributes);
                                                               unitOfWork.NdDocumentEchoInfoRepository.Update(documentInfo);
                                                           });
            }
        }

        [TraceLogCall]
        public void UpdateDocumentName(string documentId, string fileName)
        {
            UpdateNdDocumentEchoInfoEntity(documentId, documentInfo => { documentInfo.FileName = fileName; });
        }
        
        [TraceLogCall]
        public void UpdateContentServerSupported(DocumentInfo info)
        {
            UpdateNdDocumentEchoInfoEntity(info.Id, documentInfo => { documentInfo.ContentServerSupported = info.ContentServerSupported; });
        }

        [TraceLogCall]
        public bool IsFileExistsInDatabase(string fullFileName)
        {
            using var unitOfWork = container.Resolve<IUnitOfWork>();
            return unitOfWork.DocumentEchoInfoRepository.Any(i => i.LocalFileName == fullFileName); 
        }

        [TraceLogCall]
        public bool IsBackupFileExistsInDatabase(string backupFileName)
        {
            using var unitOfWork = container.Resolve<IUnitOfWork>();
            return unitOfWork.DocumentEchoInfoRepository.Any(i => i.BackupFileName == backupFileName);
        }

        [TraceLogCall]
        public bool IsDataBaseAccessException(Exception ex)
        {
            if (ex is LiteDB.LiteException e)
            {
                return (e.ErrorCode == LiteDB.LiteException.FILE_NOT_FOUND
                        || e.ErrorCode == LiteDB.LiteException.INVALID_DATABASE
                        || e.ErrorCode == 102
                        || e.ErrorCode == 120
                        || e.ErrorCode == 0);
            }
            return false;
        }

        [TraceLogCall]
        public void UpdateDocumentVersion(string userId, string filePath, StorageItemInfo info, bool isOfficialVersion)
        {
            using var unitOfWork = container.Resolve<IUnitOfWork>();

            // The shared record is included because its LatestVersionLabel is set and it is
            // updated below.
            var includeSelectors = new List<Expression<Func<DocumentEchoInfoEntity, object>>>
                                   {
                                       i => i.NdDocumentEchoInfoEntity
                                   };

            var echoInfoEntity = GetUserDocumentEchoInfo(unitOfWork, userId, filePath, includeSelectors);
            if (echoInfoEntity != null )
            {
                echoInfoEntity.Version = info.Version;
                echoInfoEntity.VersionLabel = info.VersionLabel;
                echoInfoEntity.IsOfficialVersion = isOfficialVersion;
                echoInfoEntity.NdDocumentEchoInfoEntity.LatestVersionLabel = info.LatestVersionLabel;
                echoInfoEntity.MatchChecksum = info.Checksum;

                // Here the per-user record is written before the shared record, both in one
                // transaction scope.
                unitOfWork.PerformInTransactionScope(() =>
                                                          {
                                                              unitOfWork.DocumentEchoInfoRepository.Update(echoInfoEntity);
                                                              unitOfWork.NdDocumentEchoInfoRepository.Update(echoInfoEntity.NdDocumentEchoInfoEntity);
                                                          });
            }
        }

        [TraceLogCall]
        public IEnumerable<CheckedOutDocInfo> ReadAllCheckoutRecords(string userId)
        {
            using var unitOfWork = container.Resolve<IUnitOfWork>();
            {
                return unitOfWork.CheckedOutDocumentsRepository.Get(i => i.UserId == userId)
                                 .Select(i => i.ToCheckedOutDocInfo())
                                 .ToList();
            }
        }
        
        [TraceLogCall]
        public void UpdateIsOfficialVersion(string id, int version, bool isOfficialVersion)
        {
            using var unitOfWork = container.Resolve<IUnitOfWork>();
            var docRecords = unitOfWork.DocumentEchoInfoRepository.Get(info => info.DocumentId == id && info.Version == version).ToList();
            if (!docRecords.Any())
            {
                return;
            }

            unitOfWork.PerformInTransactionScope(() =>
                                                      {
                                                          foreach (var echoInfoEntity in docRecords)
                                                          {
                                                              echoInfoEntity.IsOfficialVersion = isOfficialVersion;
                                                              unitOfWork.DocumentEchoInfoRepository.Update(echoInfoEntity);
                                                          }
                                                      });
        }
        
        [TraceLogCall]
        public NdDocumentEchoInfo UpdateNdDocument(string documentId, DocumentInfo info)
        {
            NdDocumentEchoInfo docRecord;

            using (var unitOfWork = container.Resolve<IUnitOfWork>())
            {
                var docInfoRecord = unitOfWork.NdDocumentEchoInfoRepository.GetById(info.Id);

                if (docInfoRecord != null)
                {
                    docInfoRecord.ProfileAttributes = GetListOfProfileAttributeEntities(info.ProfileAttributes, info.Id);
                    unitOfWork.PerformInTransactionScope(() =>
                                                              {
                                                                  unitOfWork.NdProfileAttributeRepository.DeleteMany(i => i.DocumentId == info.Id);
                                                                  unitOfWork.NdProfileAttributeRepository.InsertMany(docInfoRecord.ProfileAttributes);
                                                                  unitOfWork.NdDocumentEchoInfoRepository.Update(docInfoRecord);
                                                              });
                }
                // Converted inside the using block from the in-memory entity whose attribute list
                // was just assigned.
                docRecord = docInfoRecord == null ? null : GetNdDocumentEchoInfoDto(docInfoRecord, true);
            }

            return docRecord;
        }
        
        [TraceLogCall]
        public IEnumerable<DocumentEchoExistanceInfo> CheckDocumentsEchoExistance(string userId,
                                                                                  IEnumerable<DocumentEchoExistanceSearchCriteria> searchCriterias)
        {

            using var unitOfWork = container.Resolve<IUnitOfWork>();

            // All of the user's records are read; the matching runs in memory because the outer
            // sequence of the join is the criteria, and the anonymous keys compare DocumentId and
            // Version by value.
            var echoInfos = unitOfWork.DocumentEchoInfoRepository.Get(i => i.UserId == userId);

            return searchCriterias.GroupJoin(echoInfos,
                                             criteria => new { DocumentId = criteria.DocumentId, Version = criteria.Version },
                                             info => new { DocumentId = info.DocumentId, Version = info.Version },
                                             (criteria, infos) => new { criteria = criteria, infos = infos.DefaultIfEmpty() })
                                  .SelectMany(result => result.infos.Select(info => new DocumentEchoExistanceInfo
                                                                               {
                                                                                   UserId = userId,
                                                                                   DocumentId = result.criteria.DocumentId,
                                                                                   Version = result.criteria.Version,
                                                                                   ExistsInDb = info != null
                                                                               }))
                                  .ToList();
        }

        [TraceLogCall]
        public void SaveContentTag(string userId, string filePath, string contentTag)
        {
            UpdateDocumentEchoInfoEntity(filePath, echoInfoEntity => { echoInfoEntity.ContentTag = contentTag; });
        }

        [TraceLogCall]
        public void UpdateIndependentProcessLocker(string userId, string filePath, bool independentProcessLockerState)
        {
            UpdateDocumentEchoInfoEntity(filePath, echoInfoEntity => { echoInfoEntity.IsLockedByIndependentProcess = independentProcessLockerState; });
        }

        [TraceLogCall]
        public void MarkDocumentAsDeletedByDlpPolicy(string filePath)
        {
            UpdateDocumentEchoInfoEntity(filePath, echoInfoEntity => { echoInfoEntity.IsFileDeletedByDLP = true; });
        }

        [TraceLogCall]
        public string GetVersionLabel(string documentId, int versionNumber, string userId)
        {
            using var unitOfWork = container.Resolve<IUnitOfWork>();
            {
                return unitOfWork.DocumentEchoInfoRepository.GetFirstOrDefault(info => info.DocumentId == documentId
                                                                                       && info.UserId == userId
                                                                                       && info.Version == versionNumber)?.VersionLabel;
            }
        }

        #endregion

        #region Private Methods
        [TraceLogCall]
        private NdDocumentEchoInfoEntity UpdateNdDocumentProperties(DocumentInfo info, NdDocumentEchoInfoEntity echoInfoEntity)
        {
            if (echoInfoEntity == null)
            {
                echoInfoEntity = new NdDocumentEchoInfoEntity
                                 {
                                     DocumentId = info.Id
                                 };
            }

            echoInfoEntity.FileName = info.FileName;
            echoInfoEntity.Identifier = info.Identifier;
            echoInfoEntity.Cabinet = info.CabinetId;
            echoInfoEntity.ProfileAttributes = GetListOfProfileAttributeEntities(info.ProfileAttributes, info.Id);
            echoInfoEntity.VersionCount = info.VersionsCount;
            echoInfoEntity.DLPRules = info.DLPFlag;
            echoInfoEntity.RepositoryId = info.RepositoryId;
            echoInfoEntity.ContentServerSupported = info.ContentServerSupported;
            echoInfoEntity.LatestVersionLabel = info.LatestVersionLabel;

            return echoInfoEntity;
        }
        
        [TraceLogCall]
        private DocumentEchoInfo GetDocumentEchoInfoDto(DocumentEchoInfoEntity documentEchoInfoEntity, bool withNdDocumentEchoInfo = true, 
                                                        bool withNdProfileAttributes = true)
        {
            Guard.ArgumentNotNull(documentEchoInfoEntity, nameof(documentEchoInfoEntity));

            return new DocumentEchoInfo
                   {
                       Accessed = documentEchoInfoEntity.Accessed,
                       ConflictedStampLocation = (StampLocation)documentEchoInfoEntity.ConflictedStampLocation,
                       Id = documentEchoInfoEntity.DocumentId,
                       UserId = documentEchoInfoEntity.UserId,
                       LocalFileName = documentEchoInfoEntity.LocalFileName,
                       Modified = documentEchoInfoEntity.Modified,
                       State = (EchoingFileState)documentEchoInfoEntity.State,
                       CreatedBy = documentEchoInfoEntity.CreatedBy,
                       Version = documentEchoInfoEntity.Version,
                       VersionLabel = documentEchoInfoEntity.VersionLabel,
                       WriteTicks = documentEchoInfoEntity.WriteTimeTicks,
                       BackupWriteTicks = documentEchoInfoEntity.BackupWriteTicks,
                       BackupFileName = documentEchoInfoEntity.BackupFileName,
                       NdDocumentEchoInfo = withNdDocumentEchoInfo ? GetNdDocumentEchoInfoDto(documentEchoInfoEntity.NdDocumentEchoInfoEntity, withNdProfileAttributes) : null,
                       IsOfficialVersion = documentEchoInfoEntity.IsOfficialVersion,
                       IsEcho = documentEchoInfoEntity.IsEcho,
                       ContentTag = documentEchoInfoEntity.ContentTag,
                       MatchChecksum = documentEchoInfoEntity.MatchChecksum,
                       IsLockedByIndependentProcess = documentEchoInfoEntity.IsLockedByIndependentProcess,
                       IsFileDeletedByDLP = documentEchoInfoEntity.IsFileDeletedByDLP
                   };
        }

        [TraceLogCall]
        private NdDocumentEchoInfo GetNdDocumentEchoInfoDto(NdDocumentEchoInfoEntity ndDocumentEchoInfoEntity, bool withNdProfileAttributes = true)
        {
            Guard.ArgumentNotNull(ndDocumentEchoInfoEntity, nameof(ndDocumentEchoInfoEntity));

            var ndDocumentInfo = new NdDocumentEchoInfo
                                 {
                                     Cabinet = ndDocumentEchoInfoEntity.Cabinet,
                                     FileName = ndDocumentEchoInfoEntity.FileName,
                                     Id = ndDocumentEchoInfoEntity.DocumentId,
                                     Identifier = ndDocumentEchoInfoEntity.Identifier,
                                     VersionsCount = ndDocumentEchoInfoEntity.VersionCount,
                                     DLPRules = ndDocumentEchoInfoEntity.DLPRules,
                                     RepositoryId = ndDocumentEchoInfoEntity.RepositoryId,
                                     ContentServerSupported = ndDocumentEchoInfoEntity.ContentServerSupported,
                                     LatestVersionLabel = ndDocumentEchoInfoEntity.LatestVersionLabel,
                                     ProfileAttributes = withNdProfileAttributes
                                                             ? ndDocumentEchoInfoEntity.ProfileAttributes?.Select(GetNdProfileAttributeDto)
                                                                                       .ToArray()
                                                             : null,
                                 };

            return ndDocumentInfo;
        }

        [TraceLogCall]
        private List<NdProfileAttributeEntity> GetListOfProfileAttributeEntities(List<ProfileAttribute> profileAttributes, string documentId)
        {
            return profileAttributes.NullCheck(i => i.Select(a => GetNdProfileAttributeEntity(a.FromProfileAttribute(), 
                                                                                              documentId, a.Definition.NullCheck(x=>x.Type == NdAttributeType.DateTime, false)))
                                                    .ToList(),
                                                    null);
        }

        [TraceLogCall]
        private NdProfileAttributeEntity GetNdProfileAttributeEntity(NdProfileAttribute profileAttribute, string documentId, bool isDateTimeValue)
        {
            Guard.ArgumentNotNull(profileAttribute, nameof(profileAttribute));

            var ndProfileAttributeEntity = new NdProfileAttributeEntity
                                           {
                                               DocumentId = documentId,
                                               AttributeId = profileAttribute.Id,
                                               Name = profileAttribute.Name,
                                               Value = profileAttribute.Value.NullCheck(v => v.ToString(), null),
                                               IsDateTimeValue = isDateTimeValue,
                                               RepositoryId = profileAttribute.RepositoryId
                                           };
            return ndProfileAttributeEntity;
        }

        [TraceLogCall]
        private NdProfileAttribute GetNdProfileAttributeDto(NdProfileAttributeEntity ndProfileAttributeEntity)
        {
            Guard.ArgumentNotNull(ndProfileAttributeEntity, nameof(ndProfileAttributeEntity));

            return new NdProfileAttribute
                   {
                       Id = ndProfileAttributeEntity.AttributeId,
                       Name = ndProfileAttributeEntity.Name,
                       RepositoryId = ndProfileAttributeEntity.RepositoryId,
                       Value = ndProfileAttributeEntity.Value
                   };
        }

        [TraceLogCall]
        private FileState[] ConvertToEchoingFileStateEntity(params EchoingFileState[] states)
        {
            return states.Select(state => (FileState)state).ToArray();
        }

        [TraceLogCall]
        private DocumentEchoInfoEntity UpdateDocumentEchoInfoEntity(string userId, string fileName, Action<DocumentEchoInfoEntity> updateProperties,
                                                                    List<Expression<Func<DocumentEchoInfoEntity, object>>> includeSelectors = null)
        {
            lock (locker)
            {
                using var unitOfWork = container.Resolve<IUnitOfWork>();
                var docRecord = GetUserDocumentEchoInfo(unitOfWork, userId, fileName, includeSelectors);

                if (docRecord == null)
                    return null;

                // The action runs before Update, so anything it does, such as pushing an event,
                // happens while the lock is held and before the write.
                updateProperties(docRecord);
                unitOfWork.DocumentEchoInfoRepository.Update(docRecord);
                return docRecord;
            }
        }

        [TraceLogCall]
        private DocumentEchoInfoEntity UpdateDocumentEchoInfoEntity(string fileName, Action<DocumentEchoInfoEntity> updateProperites)
        {
            lock (locker)
            {
                using var unitOfWork = container.Resolve<IUnitOfWork>();
                var docRecord = unitOfWork.DocumentEchoInfoRepository.GetById(fileName);

                if (docRecord == null)
                    return null;

                updateProperites(docRecord);
                unitOfWork.DocumentEchoInfoRepository.Update(docRecord);

                return docRecord;
            }
        }

        [TraceLogCall]
        private NdDocumentEchoInfoEntity UpdateNdDocumentEchoInfoEntity(string documentId, Action<NdDocumentEchoInfoEntity> updateProperites)
        {
            using var unitOfWork = container.Resolve<IUnitOfWork>();
            var docRecord = unitOfWork.NdDocumentEchoInfoRepository.GetById(documentId);
            if (docRecord == null)
                return null;

            updateProperites(docRecord);
            unitOfWork.NdDocumentEchoInfoRepository.Update(docRecord);

            return docRecord;
        }

        [TraceLogCall]
        private DocumentEchoInfoEntity GetUserDocumentEchoInfo(IUnitOfWork unitOfWork, string userId, string filePath,
                                                               List<Expression<Func<DocumentEchoInfoEntity, object>>> includeSelectors = null)
        {
            if (includeSelectors != null)
            {
                foreach (var includeSelector in includeSelectors)
                {
                    unitOfWork.DocumentEchoInfoRepository.Include(includeSelector);
                }
            }

            var result = unitOfWork.DocumentEchoInfoRepository.GetById(filePath);
            // result?.UserId is null when nothing was found, so a missing record and a record of
            // another user both end in null.
            return string.Equals(result?.UserId, userId) ? result : null;
        }

        [TraceLogCall]
        private bool CheckEchoingIsAllowed(bool? isEchoingAllowedForCabinet, int dlpFlag)
        {
            // Example: a null cabinet setting with only the NotAllowCall bit set passes this test
            // but returns false below.
            if ((!isEchoingAllowedForCabinet.HasValue || isEchoingAllowedForCabinet.Value) && ((dlpFlag & (int)DLPRules.NoEcho) == 0))
            {
                //We need to add this variable to Ecco database because previous version & today set info about "No Echo" flag into DLP rules filed.
                //So we won't to  change existing logic with the new flag we are introducing here
                var notAllowedCallDlp = (dlpFlag & (int)DLPRules.NotAllowCall) != 0;
                return !notAllowedCallDlp;
            }
            return false;
        }

        [TraceLogCall]
        private MipPolicyInfoEntity GetOrCreateMipPolicyEntityForDocument(DocumentInfo documentInfo, IUnitOfWork unitOfWork)
        {
            var mipPolicyInfoEntity = unitOfWork.MipPolicyInfoRepository.GetFirstOrDefault(i => i.DocumentId == documentInfo.Id
                                                                                                && i.Version == documentInfo.Version);
            if (mipPolicyInfoEntity == null)
            {
                mipPolicyInfoEntity = new MipPolicyInfoEntity
                                      {
                                          DocumentId = documentInfo.Id,
                                          DocumentIdentifier = documentInfo.Identifier,
                                          Version = documentInfo.Version
                                      };
            }

            mipPolicyInfoEntity.MipPolicyName = documentInfo.MipPolicyName;
            mipPolicyInfoEntity.MipRules = documentInfo.MipFlag;

            return mipPolicyInfoEntity;
        }

        #endregion
    }
}
