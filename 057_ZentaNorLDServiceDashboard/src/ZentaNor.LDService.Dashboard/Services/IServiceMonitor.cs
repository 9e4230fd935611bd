/*
 * Reads service-wide and per-cabinet statistics, and pages through a cabinet's sync status
 * history. Force, resume and pause each come in a whole-service overload and a cabinetId overload.
 */
namespace ZentaNor.LDService.Dashboard.Services
{
    #region Usings

    using System.Collections.Generic;

    using ZentaNor.LDService.Dashboard.Models;

    #endregion

    public interface IServiceMonitor
    {
        ServiceStatisticModel GetServiceStatistic();

        CabinetStatisticModel GetCabinetStatistic(string cabinetId);

        /// <summary>
        /// from and count select a window of statuses. CabinetSyncStatusesCount gives the long
        /// total for the same cabinet, which a caller needs to know how many windows exist.
        /// </summary>
        IList<CabinetSyncStatusModel> GetCabinetSyncStatuses(string cabinetId, int from, int count);

        long CabinetSyncStatusesCount(string cabinetId);

        void ForceSynchronization();

        void ForceSynchronization(string cabinetId);

        void ResumeSynchronization();

        void ResumeSynchronization(string cabinetId);

        void PauseSynchronizeChanges();

        void PauseSynchronizeChanges(string cabinetId);
    }
}
