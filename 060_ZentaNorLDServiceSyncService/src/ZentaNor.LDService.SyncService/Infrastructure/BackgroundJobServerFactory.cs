/*
 * Builds a Hangfire background job server from current settings. The worker count is read from the
 * settings service each time a server is built, so a changed setting takes effect only for servers
 * created afterwards. The server listens on the "forcesync" and "synchronization" queues, in that
 * order, and is given ten seconds to stop. The constructor throws on a null settings service.
 */
using Hangfire;
using Hangfire.Annotations;
using ZentaNor.LDService.Dashboard.Services;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using System;

namespace ZentaNor.LDService.SyncService.Infrastructure
{
    public class BackgroundJobServerFactory : IBackgroundJobServerFactory
    {
        private readonly ISettingsService settingsService;

        public BackgroundJobServerFactory([NotNull] ISettingsService settingsService)
        {
            EnsureThat.EnsureArg.IsNotNull(settingsService);

            this.settingsService = settingsService;
        }

        public BackgroundJobServer GetBackgroundJobServer()
        {
            var backgroundJobServerOptions = new BackgroundJobServerOptions
            {
                WorkerCount = settingsService.GetWorkersCount(), // number of active threads which can process background jobs simultaneously
                Queues = new[] {
                    "forcesync",
                    "synchronization"
                },
                StopTimeout = TimeSpan.FromSeconds(10) // reasonable shutdown timeout
            };

            return new BackgroundJobServer(backgroundJobServerOptions);
        }
    }
}
