/*
 * Keeps per-user records of locally cached documents and the MIP policy data attached to each
 * document version. Each public method resolves its own unit of work from the container and
 * disposes it before returning. Every query except deletion is scoped to the current user, whose
 * id is read by blocking on the user adapter's task. Saving and deleting touch the document table
 * and the policy table inside one transaction scope. Stored entities are mapped to info models,
 * and a missing entity becomes a null result.
 */
namespace ZentaNor.Client.Dal
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Common.Contracts.Interfaces;
    using Common.Contracts.Models;
    using Common.Helpers;
    using Decorators.Contract;
    using Entities;
    using IoC.Interfaces;

    public class LocalCachedDocumentsAdapter : ILocalCachedDocumentsAdapter
    {
        /// <summary>
        /// Supplies the current user id that scopes every read and the save; deletion takes its
        /// user id as an argument instead.
        /// </summary>
        private readonly IUserAdapter        userAdapter;
        /// <summary>
        /// Used to resolve a fresh unit of work per call, so no database state is held between
        /// calls.
        /// </summary>
        private readonly IInjectionContainer container;

        public LocalCachedDocumentsAdapter(IUserAdapter userAdapter, IInjectionContainer container)
        {
            this.userAdapter = userAdapter;
            this.container = container;
        }

        public List<LocalCachedDocumentInfo> GetDocumentsInfo()
        {
            using (var unitOfWork = this.container.Resolve<IUnitOfWork>())
            {
                // Blocks the calling thread until the asynchronous user lookup completes.
                var userId      = userAdapter.GetCurrentUserId().Result;
                // The query runs here, so only the current user's rows are loaded; an empty table
                // gives an empty list.
                var localCachedDocumentsEntities = unitOfWork.LocalCachedDocumentsRepository.Get(x => x.UserId == userId).ToList();
                return localCachedDocumentsEntities?.Select(x => this.ConvertEntityToInfo(x))?.ToList();
            }
        }

        public IDictionary<string, LocalCachedDocumentInfo> GetOfficialDocumentVersionsInfo(IEnumerable<string> envelopeIds)
        {
            using (var unitOfWork = this.container.Resolve<IUnitOfWork>())
            {
                // Duplicates must go because ToDictionary below throws on a repeated key. The
                // distinct sequence is lazy and is enumerated both in the query and again when
                // building the dictionary.
                var distinctIds = envelopeIds.Distinct();
                var userId      = userAdapter.GetCurrentUserId().Result;
                // Only rows flagged as the official version are fetched; a null flag counts as not
                // official.
                var searchResult = unitOfWork.LocalCachedDocumentsRepository
                                             .Get(i => i.UserId == userId
                                                       && distinctIds.Any(id => id.Equals(i.EnvelopId))
                                                       && (
                                                           i.IsOfficialVersion.HasValue && i.IsOfficialVersion.Value
                                                       ))
                                             .ToList();
                // Every distinct requested id becomes a key, even with no match, and its value is
                // then null. For ids A, A, B with an official row only for A, the result is A
                // mapped to that row's info and B mapped to null. If several official rows share
                // an id, the first one found wins.
                var result = distinctIds.ToDictionary(id => id,
                                                      id => this.ConvertEntityToInfo(searchResult
                                                                                         .FirstOrDefault(entity =>
                                                                                                             entity.EnvelopId
                                                                                                                 .Equals(id))));

                return result;
            }
        }

        public void SaveCachedDocument(string fileName, LocalCachedDocumentInfo localCachedDocumentInfo)
        {
            // Identifier and version are validated before any database work, because together with
            // the user id they form the upsert match key below.
            Guard.NotNullOrEmpty(() => localCachedDocumentInfo.Identifier, localCachedDocumentInfo.Identifier);
            Guard.NotZero(() => localCachedDocumentInfo.Version, localCachedDocumentInfo.Version);

            using (var unitOfWork = this.container.Resolve<IUnitOfWork>())
            {
                var userId = userAdapter.GetCurrentUserId().Result;
                // The new entity has no Id yet and no policy data; the Id is filled by the upsert
                // callback and the policy entity on the next line.
                var entityForSaving = ConvertEntityToEntity(fileName, userId, localCachedDocumentInfo);
                // The policy row is looked up or created before the transaction starts, so its
                // name and rules are already set when it is written.
                entityForSaving.MipInfoEntity = GetOrCreateMipPolicyInfoEntity(unitOfWork, localCachedDocumentInfo);
                unitOfWork.PerformInTransactionScope(() =>
                {
                    // The policy row is written first, then the document row that references it,
                    // both inside the same transaction.
                    unitOfWork.MipPolicyInfoRepository.Upsert(entityForSaving.MipInfoEntity);
                    // A row matches on user, identifier and version. When one exists, the callback
                    // copies its Id onto the new entity so the stored row keeps its key rather
                    // than gaining a duplicate.
                    unitOfWork.LocalCachedDocumentsRepository.Upsert(entityForSaving, i => i.UserId == userId
                                                                                           && i.Identifier ==
                                                                                               localCachedDocumentInfo
                                                                                                   .Identifier
                                                                                           && i.Version ==
                                                                                               localCachedDocumentInfo
                                                                                                   .Version,
                                                                     existingEntity =>
                                                                         entityForSaving.Id = existingEntity.Id);
                });
            }
        }

        /// <summary>
        /// Unlike the other methods, the user id comes from the caller. Cached rows are matched by
        /// identifier, while the policy check and delete use documentId, which is compared with the
        /// policy row's DocumentId (the envelope id when saved here).
        /// </summary>
        public void DeleteCachedDocument(string userId, string documentId, string documentIdentifier, int version)
        {
            using (var unitOfWork = this.container.Resolve<IUnitOfWork>())
            {
                unitOfWork.PerformInTransactionScope(() =>
                {
                    unitOfWork.LocalCachedDocumentsRepository.DeleteMany(i => i.UserId == userId
                                                                              && i.Identifier == documentIdentifier
                                                                              && i.Version == version);
                    // The policy row for this document and version is kept while any echo info row
                    // still refers to the same pair; it is removed only when none does.
                    if (!unitOfWork.DocumentEchoInfoRepository.Any(i => i.DocumentId == documentId
                                                                        && i.Version == version))
                    {
                        unitOfWork.MipPolicyInfoRepository.DeleteMany(i => i.DocumentId == documentId
                                                                           && i.Version == version);
                    }
                });
            }
        }

        /// <summary>
        /// Finds the current user's cached entry by identifier and version, returning null when
        /// none exists.
        /// </summary>
        public LocalCachedDocumentInfo GetDocumentInfo(string identifier, int version)
        {
            using (var unitOfWork = this.container.Resolve<IUnitOfWork>())
            {
                var entity = this.GetCachedDocumentByIdentifier(unitOfWork, identifier, version);
                return ConvertEntityToInfo(entity);
            }
        }

        /// <summary>
        /// Same lookup as by identifier, but matched on envelope id and version.
        /// </summary>
        public LocalCachedDocumentInfo GetDocumentInfoByEnvelopeId(string envelopeId, int version)
        {
            using (var unitOfWork = this.container.Resolve<IUnitOfWork>())
            {
                var entity = this.GetCachedDocumentByEnvelop(unitOfWork, envelopeId, version);
                return ConvertEntityToInfo(entity);
            }
        }

        /// <summary>
        /// Returns the current user's official entry for the envelope whatever its version, or
        /// null; if several match, the repository's first one is used.
        /// </summary>
        public LocalCachedDocumentInfo GetOfficialDocumentVersionInfo(string envelopeId)
        {
            using (var unitOfWork = this.container.Resolve<IUnitOfWork>())
            {
                var userId = userAdapter.GetCurrentUserId().Result;
                var entity = unitOfWork.LocalCachedDocumentsRepository.GetFirstOrDefault(i => i.UserId == userId
                    && i.EnvelopId == envelopeId
                    && (
                        i.IsOfficialVersion.HasValue && i.IsOfficialVersion.Value
                    ));

                return ConvertEntityToInfo(entity);
            }
        }

        /// <summary>
        /// Shared by the identifier lookup; reads the current user id itself, so callers pass only
        /// the open unit of work.
        /// </summary>
        private LocalCachedDocumentEntity GetCachedDocumentByIdentifier(IUnitOfWork unitOfWork, string identifier, int version)
        {
            var userId = userAdapter.GetCurrentUserId().Result;

            return unitOfWork.LocalCachedDocumentsRepository.GetFirstOrDefault(i => i.UserId == userId
                                                                                       && i.Identifier == identifier
                                                                                       && i.Version == version);
        }

        /// <summary>
        /// Envelope-based counterpart of the helper above, with the same user scoping and null on
        /// no match.
        /// </summary>
        private LocalCachedDocumentEntity GetCachedDocumentByEnvelop(IUnitOfWork unitOfWork, string envelopId, int version)
        {
            var userId = userAdapter.GetCurrentUserId().Result;

            return unitOfWork.LocalCachedDocumentsRepository.GetFirstOrDefault(i => i.UserId == userId
                                                                                       && i.EnvelopId == envelopId
                                                                                       && i.Version == version);
        }

        /// <summary>
        /// A null entity maps to null, which lets callers pass lookup results straight through.
        /// </summary>
        private LocalCachedDocumentInfo ConvertEntityToInfo(LocalCachedDocumentEntity entity)
        {
            if (entity == null) return null;

            var model = new LocalCachedDocumentInfo
            {
                Identifier          = entity.Identifier,
                UserId              = entity.UserId,
                Version             = entity.Version,
                VersionLabel        = entity.VersionLabel,
                VersionExtension    = entity.VersionExtension,
                EnvelopId           = entity.EnvelopId,
                DocumentName        = entity.DocumentName,
                LocalFileName       = entity.LocalFileName,
                ModifiedDate        = entity.ModifiedDate,
                DlpFlag             = entity.DlpFlag,
                CreatedBy           = entity.CreatedBy,
                IsOfficialVersion   = entity.IsOfficialVersion,
                RepositoryId        = entity.RepositoryId,
                CabinetId           = entity.CabinetId,
                VersionsCount       = entity.VersionsCount,
                LatestVersionString = entity.LatestVersionString,
                ContentServerSupported  = entity.ContentServerSupported,
                MipPolicyName       = entity.MipInfoEntity?.MipPolicyName,
                MipRules            = entity.MipInfoEntity?.MipRules ?? 0,
                Checksum            = entity.Checksum,
                ChecksumAlgorithm   = entity.ChecksumAlgorithm
            };

            return model;
        }

        /// <summary>
        /// Builds a storage entity from the info model, plus the file name and user id. Policy
        /// fields are not copied here; they travel on the separate policy entity attached in
        /// SaveCachedDocument. The Id keeps its default value until the upsert assigns it.
        /// </summary>
        private LocalCachedDocumentEntity ConvertEntityToEntity(string fileName, string userId, LocalCachedDocumentInfo localCachedDocumentInfo)
        {
            var entity = new LocalCachedDocumentEntity
            {
                LocalFileName      = fileName,
                UserId             = userId,
                Identifier         = localCachedDocumentInfo.Identifier,
                EnvelopId          = localCachedDocumentInfo.EnvelopId,
                DocumentName       = localCachedDocumentInfo.DocumentName,
                Version            = localCachedDocumentInfo.Version,
                VersionLabel       = localCachedDocumentInfo.VersionLabel,
                VersionExtension   = localCachedDocumentInfo.VersionExtension,
                ModifiedDate       = localCachedDocumentInfo.ModifiedDate,
                DlpFlag            = localCachedDocumentInfo.DlpFlag,
                CreatedBy          = localCachedDocumentInfo.CreatedBy,
                IsOfficialVersion  = localCachedDocumentInfo.IsOfficialVersion,
                RepositoryId       = localCachedDocumentInfo.RepositoryId,
                CabinetId          = localCachedDocumentInfo.CabinetId,
                VersionsCount       = localCachedDocumentInfo.VersionsCount,
                LatestVersionString = localCachedDocumentInfo.LatestVersionString,
                ContentServerSupported = localCachedDocumentInfo.ContentServerSupported,
                Checksum            = localCachedDocumentInfo.Checksum,
                ChecksumAlgorithm   = localCachedDocumentInfo.ChecksumAlgorithm
            };

            return entity;
        }

        /// <summary>
        /// Policy rows are keyed by envelope id (stored as DocumentId) and version, without a user
        /// filter. Reusing an existing row makes the later upsert update it instead of adding
        /// another.
        /// </summary>
        private MipPolicyInfoEntity GetOrCreateMipPolicyInfoEntity(IUnitOfWork              unitOfWork,
                                                                   LocalCachedDocumentInfo localCachedDocumentInfo)
        {
            var result = unitOfWork.MipPolicyInfoRepository.GetFirstOrDefault(i =>
                                                                                  i.DocumentId ==
                                                                                      localCachedDocumentInfo.EnvelopId
                                                                                  && i.Version ==
                                                                                      localCachedDocumentInfo.Version)
                ?? new MipPolicyInfoEntity
                {
                    DocumentId = localCachedDocumentInfo.EnvelopId,
                    DocumentIdentifier = localCachedDocumentInfo.Identifier,
                    Version    = localCachedDocumentInfo.Version
                };

            // Name and rules are overwritten from the model whether the row was found or newly
            // created, so a save always replaces earlier policy values for that version.
            result.MipPolicyName = localCachedDocumentInfo.MipPolicyName;
            result.MipRules      = localCachedDocumentInfo.MipRules;

            return result;
        }
    }
}
