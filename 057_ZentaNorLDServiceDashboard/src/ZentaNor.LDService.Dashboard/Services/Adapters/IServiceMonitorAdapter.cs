/*
 * Extends the service monitor contract with WithAudit variants of force, resume and pause that
 * each take an extra non-blank userName.
 */
namespace ZentaNor.LDService.Dashboard.Services.Adapters
{
    #region Usings

    using ZentaNor.LDService.Common.Annotations;

    #endregion

    public interface IServiceMonitorAdapter : IServiceMonitor
    {
        /// <summary>
        /// Each operation comes as a pair, like in IServiceMonitor: one overload without a cabinet
        /// id and one taking a non-blank cabinetId.
        /// </summary>
        void ForceSynchronizationWithAudit([NotNullOrWhiteSpace] string userName);

        void ForceSynchronizationWithAudit([NotNullOrWhiteSpace] string cabinetId, [NotNullOrWhiteSpace] string userName);

        void ResumeSynchronizationWithAudit([NotNullOrWhiteSpace] string userName);

        void ResumeSynchronizationWithAudit([NotNullOrWhiteSpace] string cabinetId,
            [NotNullOrWhiteSpace] string userName);

        void PauseSynchronizeChangesWithAudit([NotNullOrWhiteSpace] string userName);

        void PauseSynchronizeChangesWithAudit([NotNullOrWhiteSpace] string cabinetId,
            [NotNullOrWhiteSpace] string userName);
    }
}
