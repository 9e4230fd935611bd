/*
 * Generic over the result type T: builds a SynchronizationAction from an action model and a
 * SynchronizationFunction<T> from a function model of the same T.
 */
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Model;

namespace ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Interfaces
{
    public interface ISynchronizationFactory<T>
    {
        SynchronizationAction CreateSynchronizationAction(SynchronizationActionModel synchronizationActionModel);
        SynchronizationFunction<T> CreateSynchronizationFunction(SynchronizationFunctionModel<T> synchronizationFunctionModel);
    }
}
