/*
 * Hands out a push processor resolved from the Unity container on every call, so the container's
 * registration decides whether callers share one instance.
 */
using Microsoft.Practices.Unity;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Providers
{
    public class PushProcessorProvider : IPushProcessorProvider
    {
        private readonly IUnityContainer unityContainer;

        public PushProcessorProvider(IUnityContainer unityContainer)
        {
            this.unityContainer = unityContainer;
        }

        public IPushProcessor GetPushProcessor() => unityContainer.Resolve<IPushProcessor>();
    }
}
