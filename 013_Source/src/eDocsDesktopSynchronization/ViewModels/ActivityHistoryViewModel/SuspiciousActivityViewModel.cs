/*
 * Activity-history row for a suspicious circuit-breaker activity. Initialize fills the shared
 * fields through the base class, then copies the user id and turns the nullable sync status into a
 * localized caption.
 */
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Properties;

using IExceptionLogger = ZentaNor.Client.Common.Contracts.Interfaces.IExceptionLogger;

namespace ZentaNor.SyncClient.ViewModels
{
    public class SuspiciousActivityViewModel : CircuitBreakerActivityViewModelBase
    {
        public SuspiciousActivityViewModel(IPathHelper pathHelper,
            INdSyncProcessesHelper processesHelper,
            IExceptionLogger exceptionLogger,
            IActionLogger actionLogger) :
            base(pathHelper, processesHelper, exceptionLogger, actionLogger)
        {
        }

        public string UserId { get; private set; }
        public string SyncStatus { get; set; }

        /// <summary>
        /// Returns this so the factory can resolve and initialize in one expression; the base
        /// fields are filled before the subclass fields.
        /// </summary>
        public SuspiciousActivityViewModel Initialize(CircuitBreakerSuspiciousActivity suspiciousActivity)
        {
            base.Initialize(suspiciousActivity);

            UserId = suspiciousActivity.UserId;
            SyncStatus = ConvertSyncStatus(suspiciousActivity.SyncStatus);

            return this;
        }

        /// <summary>
        /// A missing status gives an empty string, and so does any enum value outside the three
        /// cases. For example, RejectedByClient yields the rejected caption from Resources.
        /// </summary>
        private string ConvertSyncStatus(CircuitBreakerSyncStatus? suspiciousActivitySyncStatus)
        {
            if (!suspiciousActivitySyncStatus.HasValue)
                return string.Empty;

            switch (suspiciousActivitySyncStatus.Value)
            {
                case CircuitBreakerSyncStatus.SuccessfullySynced:
                    return Resources.SyncedSuspiciousActivitySyncStatusCaption;
                case CircuitBreakerSyncStatus.RejectedByClient:
                    return Resources.RejectedSuspiciousActivitySyncStatusCaption;
                case CircuitBreakerSyncStatus.SyncNotAttempted:
                    return Resources.NeverSyncedSuspciousActivitySyncStatusCaption;
                default:
                    return string.Empty;
            }
        }
    }
}
