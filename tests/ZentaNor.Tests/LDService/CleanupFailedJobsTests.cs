/*
 * Creates the internal CleanupFailedJobs type by name through reflection, passes two failed runs
 * of one job to its private DeleteDuplicates, and checks through a mocked Hangfire client which
 * run is deleted. Both runs failed with AuthenticationException and differ only in the hour they
 * failed at.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Hangfire;
using Hangfire.Common;
using Hangfire.States;
using Hangfire.Storage.Monitoring;
using Moq;
using Xunit;
using ZentaNor.LDService.Common.Exceptions;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.Jobs;

namespace ZentaNor.Tests.LDService
{
    // Job E3: the maintenance job that cleans up the failed jobs.
    public class CleanupFailedJobsTests
    {
        [Fact]
        public void DuplicatesThatAllFailedOnSignInKeepTheLatestAndDeleteTheRest()
        {
            var client = new Mock<IBackgroundJobClient>();
            // ChangeState returns true, so each requested deletion counts as done.
            client.Setup(c => c.ChangeState(It.IsAny<string>(), It.IsAny<IState>(), It.IsAny<string>())).Returns(true);
            var cleanupType = typeof(BaseServiceJob).Assembly.GetType("ZentaNor.LDService.SyncService.Jobs.Maintenance.CleanupFailedJobs");
            var cleanup = Activator.CreateInstance(cleanupType, Mock.Of<IStorageContextFactory>(), client.Object, Mock.Of<IFileSystem>(), LoggerProvider.Default);

            // Both entries share this one Job instance, which is what makes them duplicates of
            // each other.
            var job = Job.FromExpression(() => Console.WriteLine("NG-ABCDEFGH"));
            FailedJobDto Failed(int hour) => new FailedJobDto
            {
                Job = job, InFailedState = true, FailedAt = new DateTime(2024, 6, 30, hour, 0, 0), ExceptionType = typeof(AuthenticationException).ToString()
            };
            var failedJobs = new JobList<FailedJobDto>(new[] { new KeyValuePair<string, FailedJobDto>("1", Failed(10)), new KeyValuePair<string, FailedJobDto>("2", Failed(11)) });

            var left = (JobList<FailedJobDto>)cleanupType.GetMethod("DeleteDuplicates", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(cleanup, new object[] { failedJobs, new JobCancellationToken(false) });

            // Only key 2, failed at 11:00, is left; key 1, failed at 10:00, is moved to
            // DeletedState, and the kept entry gets no state change at all.
            Assert.Equal(new[] { "2" }, left.Select(j => j.Key));
            client.Verify(c => c.ChangeState("1", It.IsAny<DeletedState>(), It.IsAny<string>()));
            client.Verify(c => c.ChangeState("2", It.IsAny<IState>(), It.IsAny<string>()), Times.Never);
        }
    }
}
