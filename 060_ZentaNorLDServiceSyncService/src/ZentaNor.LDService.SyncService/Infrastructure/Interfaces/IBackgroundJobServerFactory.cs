/*
 * Supplies the Hangfire BackgroundJobServer that processes jobs.
 */
using Hangfire;

namespace ZentaNor.LDService.SyncService.Infrastructure.Interfaces
{
    public interface IBackgroundJobServerFactory
    {
        BackgroundJobServer GetBackgroundJobServer();
    }
}
