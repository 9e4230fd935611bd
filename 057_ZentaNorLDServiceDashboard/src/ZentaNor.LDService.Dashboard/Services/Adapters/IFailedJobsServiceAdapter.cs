/*
 * Adds two bulk operations to the failed jobs contract, delete and requeue, that take a sequence
 * of job id strings plus a non-blank userName.
 */
namespace ZentaNor.LDService.Dashboard.Services.Adapters
{
    #region Usings

    using System.Collections.Generic;

    using ZentaNor.LDService.Common.Annotations;

    #endregion

    public interface IFailedJobsServiceAdapter : IFailedJobsService
    {
        /// <summary>
        /// jobsId has no annotation, so its null or empty handling is left to implementations.
        /// </summary>
        void DeleteFailedJobs(IEnumerable<string> jobsId, [NotNullOrWhiteSpace] string userName);

        void RequeueFailedJobs(IEnumerable<string> jobsId, [NotNullOrWhiteSpace] string userName);
    }
}
