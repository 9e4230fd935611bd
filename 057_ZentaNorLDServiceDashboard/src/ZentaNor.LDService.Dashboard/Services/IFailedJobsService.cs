/*
 * The contract for paging, counting, deleting and requeueing failed jobs, either service-wide or
 * for one cabinet. The cabinet overloads require a non-blank cabinet id, and the cabinet page
 * query never returns null.
 */
using System.Collections.Generic;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Dashboard.Models;

namespace ZentaNor.LDService.Dashboard.Services
{
    public interface IFailedJobsService
    {
        List<FailedJobsModel> GetFailedJobs(int startIndex, int count);

        [NotNull]
        List<FailedJobsModel> GetFailedJobs(int startIndex, int count, [NotNullOrWhiteSpace] string cabinetId);

        long GetFailedJobsCount();

        long GetFailedJobsCount([NotNullOrWhiteSpace] string cabinetId);

        void DeleteFailedJobs(IEnumerable<string> failedJobsId);

        void RequeueFailedJobs(IEnumerable<string> failedJobsId);
    }
}
