/*
 * Returns the IPushProcessor to use for push actions.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Providers
{
    public interface IPushProcessorProvider
    {
        IPushProcessor GetPushProcessor();
    }
}
