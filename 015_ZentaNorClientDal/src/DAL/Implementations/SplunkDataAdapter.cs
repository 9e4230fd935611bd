/*
 * Stores serialized log strings per user in two repositories, one for logs waiting to be read and
 * one for failed logs. Each call resolves a fresh unit of work from the container and disposes it
 * before returning. Callers add entries with AddSplunkLog or AddFailedSplunkLog, then drain them
 * with the matching read-and-delete method. That method returns a new list of copies and removes
 * the same user's rows.
 */
using EnsureThat;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Dal.Entities;
using ZentaNor.Decorators;
using ZentaNor.Decorators.Contract;
using ZentaNor.DocumentImport.DAL.Models;
using ZentaNor.DocumentUploader.DAL.LiteDB;
using ZentaNor.IoC.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace ZentaNor.Client.Dal
{
    public class SplunkDataAdapter : ISplunkDataAdapter
    {
        /// <summary>
        /// Used only to resolve a new IUnitOfWork per call; no database instance is kept between
        /// calls.
        /// </summary>
        private readonly IInjectionContainer container;

        public SplunkDataAdapter(IInjectionContainer container) => this.container = container;

        [TraceLogCallDecorator]
        public IEnumerable<SplunkLog> ReadAllSplunkLogsAndDeleteFromDatabase(string userId)
        {
            using (var database = this.container.Resolve<IUnitOfWork>())
            {
                var entities = database.SplunkLogRepository.Get(i => i.UserId == userId);
                // The delete reuses the read's predicate and runs only when the read found rows,
                // so an empty result skips the delete call.
                if (entities != null && entities.Any())
                    database.SplunkLogRepository.DeleteMany(i => i.UserId == userId);
                // The projection and ToList run inside the using block, before the unit of work is
                // disposed; a null result from Get is returned as null rather than an empty list.
                return entities?.Select(i => new SplunkLog { UserId = i.UserId, SerializedLog = i.SerializedLog }).ToList();
            }
        }

        [TraceLogCallDecorator]
        public IEnumerable<SplunkLog> ReadAllFailedSplunkLogsAndDeleteFromDatabase(string userId)
        {
            using (var database = this.container.Resolve<IUnitOfWork>())
            {
                var entities = database.FailedSplunkLogRepository.Get(i => i.UserId == userId);
                if (entities != null && entities.Any())
                    database.FailedSplunkLogRepository.DeleteMany(i => i.UserId == userId);
                return entities?.Select(i => new SplunkLog { UserId = i.UserId, SerializedLog = i.SerializedLog }).ToList();
            }
        }

        [TraceLogCallDecorator]
        public void AddSplunkLog(string serializedLog, string userId)
        {
            // Both guards throw before a unit of work is resolved, so null or empty values never
            // reach the repository.
            Guard.NotNullOrEmpty(() => serializedLog, serializedLog);
            Guard.NotNullOrEmpty(() => userId, userId);
            using (var database = this.container.Resolve<IUnitOfWork>())
            {
                database.SplunkLogRepository.Insert(new SplunkLogEntity { SerializedLog = serializedLog, UserId = userId });
            }
        }

        [TraceLogCallDecorator]
        public void AddFailedSplunkLog(SplunkLog splunkLog)
        {
            // Same guard rules as AddSplunkLog, applied to the fields of the passed log.
            Guard.NotNullOrEmpty(() => splunkLog.SerializedLog, splunkLog.SerializedLog);
            Guard.NotNullOrEmpty(() => splunkLog.UserId, splunkLog.UserId);
            using (var database = this.container.Resolve<IUnitOfWork>())
            {
                database.FailedSplunkLogRepository.Insert(new FailedSplunkLogEntity { SerializedLog = splunkLog.SerializedLog, UserId = splunkLog.UserId });
            }
        }
    }
}
