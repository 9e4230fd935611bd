/*
 * Declares a single method that returns the application's version string for display.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface IAppDisplayVersionProvider
    {
        string GetAppDisplayVersion();
    }
}
