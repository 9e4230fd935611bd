/*
 * Keeps per-user records of checked-out document versions, each keyed by document id, version and
 * user id, through a unit of work resolved from the container on each call. Add, AddOrUpdate,
 * SetClosed and Get all find the exact record through one shared lookup helper; Add only inserts
 * when no record exists, while AddOrUpdate and SetClosed upsert. Reads filter either by the
 * current user taken from the user adapter or by an explicit document and user. Each method that
 * reaches storage disposes its own unit of work before returning, so calls share no state beyond
 * the two injected dependencies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Dal.Entities;
using ZentaNor.Client.Dal.Helpers;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Decorators.Contract;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.Client.Dal
{
    public class CheckoutListAdapter : ICheckoutListAdapter
    {
        /// <summary>
        /// Resolves a new IUnitOfWork for every operation rather than holding one.
        /// </summary>
        private readonly IInjectionContainer container;
        /// <summary>
        /// Used only by GetAllOpened to find whose records to return.
        /// </summary>
        private readonly IUserAdapter userAdapter;

        public CheckoutListAdapter(IInjectionContainer container, IUserAdapter userAdapter)
        {
            this.container = container;
            this.userAdapter = userAdapter;
        }

        [ITraceLogCallDecorator]
        public CheckedOutDocInfo Add(string documentId, int documentVersion, string userId)
        {
            Guard.NotNullOrEmpty(() => documentId, documentId);
            Guard.NotZero(() => documentVersion, documentVersion);
            Guard.NotNullOrEmpty(() => userId, userId);

            using var uow = container.Resolve<IUnitOfWork>();
            // An existing record for the same document, version and user makes Add return null
            // instead of inserting a duplicate, so callers must treat null as "already checked
            // out".
            if (GetCheckedOutRecord(uow, documentId, documentVersion, userId) is not null)
            {
                return null;
            }

            var entity = new CheckedOutDocInfoEntity
            {
                DocumentId = documentId,
                Version = documentVersion,
                UserId = userId,
                IsReadOnly = false,
                IsClosed = false,
                OpenedUtcTicks = DateTime.UtcNow.Ticks
            };

            uow.CheckedOutDocumentsRepository.Insert(entity);
            return entity.ToCheckedOutDocInfo();
        }

        [ITraceLogCallDecorator]
        public CheckedOutDocInfo AddOrUpdate(string documentId, int documentVersion, string userId, bool setReadOnly, bool persistCloseState)
        {
            Guard.NotNullOrEmpty(() => documentId, documentId);
            Guard.NotZero(() => documentVersion, documentVersion);
            Guard.NotNullOrEmpty(() => userId, userId);

            using var uow = container.Resolve<IUnitOfWork>();
            var checkedOutRecord = GetCheckedOutRecord(uow, documentId, documentVersion, userId);
            // Carrying the found record's Id lets the upsert target that record; with no record
            // the Id stays Guid.Empty.
            var checkedOutEntity = new CheckedOutDocInfoEntity
            {
                Id = checkedOutRecord?.Id ?? Guid.Empty,
                DocumentId = documentId,
                Version = documentVersion,
                UserId = userId,
                IsClosed = checkedOutRecord == null ? persistCloseState : persistCloseState && checkedOutRecord.IsClosed,
                IsReadOnly = setReadOnly,
                OpenedUtcTicks = DateTime.UtcNow.Ticks
            };
            uow.CheckedOutDocumentsRepository.Upsert(checkedOutEntity);
            return checkedOutEntity.ToCheckedOutDocInfo();
        }

        [ITraceLogCallDecorator]
        public CheckedOutDocInfo SetClosed(string documentId, int documentVersion, string userId, bool setClosed)
        {
            using var uow = container.Resolve<IUnitOfWork>();
            var checkedOutRecord = GetCheckedOutRecord(uow, documentId, documentVersion, userId);
            if (checkedOutRecord is not null)
            {
                checkedOutRecord.IsClosed = setClosed;
                // Reopening restamps the opened time; closing keeps the original one.
                if (!setClosed)
                {
                    checkedOutRecord.OpenedUtcTicks = DateTime.UtcNow.Ticks;
                }
                uow.CheckedOutDocumentsRepository.Upsert(checkedOutRecord);
                return checkedOutRecord.ToCheckedOutDocInfo();
            }
            // Returns null when there is no record to change.
            return null;
        }

        [ITraceLogCallDecorator]
        public IEnumerable<CheckedOutDocInfo> GetAllOpened()
        {
            var operation = userAdapter.GetCurrentUserId();
            // Without a current user id, storage is never touched and an empty sequence is
            // returned.
            if (operation.HasResult)
            {
                using var uow = container.Resolve<IUnitOfWork>();
                return uow.CheckedOutDocumentsRepository.Get(c => c.UserId == operation.Result)
                    .Select(e => e.ToCheckedOutDocInfo());
            }
            
            return Enumerable.Empty<CheckedOutDocInfo>();
        }

        [ITraceLogCallDecorator]
        public bool HasOtherNonReadOnlyVersions(string documentId, string userId, int? exceptVersion = null)
        {
            using var uow = container.Resolve<IUnitOfWork>();

            return uow.CheckedOutDocumentsRepository.Get(checkedOutItem =>
                checkedOutItem.DocumentId == documentId
                && checkedOutItem.UserId == userId
                && !checkedOutItem.IsReadOnly)
                .Any(entity => entity.Version != exceptVersion);
        }

        [ITraceLogCallDecorator]
        public CheckedOutDocInfo Get(string documentId, int documentVersion, string userId)
        {
            using var uow = container.Resolve<IUnitOfWork>();
            return GetCheckedOutRecord(uow, documentId, documentVersion, userId).ToCheckedOutDocInfo();
        }

        [ITraceLogCallDecorator]
        public void Delete(string documentId, int documentVersion, string userId)
        {
            using var uow = container.Resolve<IUnitOfWork>();
            // Removes every matching record, not only the first.
            uow.CheckedOutDocumentsRepository.DeleteMany(i => i.DocumentId == documentId &&
                                                              i.Version == documentVersion &&
                                                              i.UserId == userId);
        }

        [ITraceLogCallDecorator]
        public CheckedOutDocInfo GetFirstNonReadOnly(string documentId, string userId)
        {
            using var uow = container.Resolve<IUnitOfWork>();
            // Matches any version, so which non-read-only record comes back depends on the
            // repository's order.
            return uow.CheckedOutDocumentsRepository.GetFirstOrDefault(
                i => i.DocumentId == documentId &&
                     i.UserId == userId &&
                     !i.IsReadOnly
                ).ToCheckedOutDocInfo();
        }

        [ITraceLogCallDecorator]
        private CheckedOutDocInfoEntity GetCheckedOutRecord(IUnitOfWork unitOfWork, string documentId, int documentVersion, string userId)
        {
            // All three keys must match; if several records do, only the first is returned.
            return unitOfWork.CheckedOutDocumentsRepository.GetFirstOrDefault(
                i => i.DocumentId == documentId &&
                     i.Version == documentVersion &&
                     i.UserId == userId);
        }
    }
}
