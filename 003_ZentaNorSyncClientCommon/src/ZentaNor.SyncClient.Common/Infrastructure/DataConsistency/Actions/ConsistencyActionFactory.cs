/*
 * Hands out the data-consistency actions by resolving each concrete action class from the Unity
 * container, so the container supplies each action's storage provider, helpers and synchronization
 * factory through its constructor.
 */
using Microsoft.Practices.Unity;

namespace ZentaNor.SyncClient.Common.Infrastructure.DataConsistency.Actions
{
    public class ConsistencyActionFactory : IConsistencyActionFactory
    {
        private readonly IUnityContainer unityContainer;

        public ConsistencyActionFactory(IUnityContainer unityContainer)
        {
            this.unityContainer = unityContainer;
        }

        public IDataConsistencyAction GetPopulateMissingCreationDatesAction()
        {
            return unityContainer.Resolve<PopulateMissingCreationDatesAction>();
        }

        public IDataConsistencyAction GetPopulateNotSynchronizedItemsMissingEnvelopeIdsAction()
        {
            return unityContainer.Resolve<PopulateNotSynchronizedItemsMissingEnvelopeIdsAction>();
        }
    }
}
