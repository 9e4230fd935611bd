/*
 * Builds synchronization actions and functions by resolving an instance from the Unity container,
 * which supplies the locker and logger their constructors need, then initializing it from the
 * given model and returning it. T only sets the result type of created functions.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer
{
  using Interfaces;
  using Microsoft.Practices.Unity;
  using Model;

  public class SynchronizationFactory<T> : ISynchronizationFactory<T>
  {
    private readonly IUnityContainer unityContainer;

    public SynchronizationFactory(IUnityContainer unityContainer)
    {
      this.unityContainer = unityContainer;
    }

    public SynchronizationAction CreateSynchronizationAction(SynchronizationActionModel synchronizationActionModel)
    {
      var synchronizationAction = unityContainer.Resolve<SynchronizationAction>();

      return synchronizationAction.Initialize(synchronizationActionModel);
    }

    public SynchronizationFunction<T> CreateSynchronizationFunction(SynchronizationFunctionModel<T> synchronizationFunctionModel)
    {
      var synchronizationFunction = unityContainer.Resolve<SynchronizationFunction<T>>();
      
      return synchronizationFunction.Initialize(synchronizationFunctionModel);
    }
  }
}
