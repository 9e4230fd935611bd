/*
 * Resolves an INdSyncStorage from the Unity container on each call; SyncContainerOperationsAdapter
 * disposes each one after a single operation.
 */
using Microsoft.Practices.Unity;

namespace ZentaNor.SyncClient.Common.DAL
{
	public class NdSyncStorageProvider : INdSyncStorageProvider
	{
		private readonly IUnityContainer unityContainer;

		public NdSyncStorageProvider(IUnityContainer unityContainer)
		{
			this.unityContainer = unityContainer;
		}

		public INdSyncStorage GetNdSyncStorage() => this.unityContainer.Resolve<INdSyncStorage>();
	}
}
