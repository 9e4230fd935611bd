/*
 * Registers the data access services with the Unity container and makes Entity Framework migrate
 * the NdSyncStorage database to its latest version. NdSyncStorage uses a per-resolve lifetime, so
 * separate resolutions get separate storage instances. The adapters, the link manager and the
 * storage provider are each one instance held for the container's lifetime.
 */
using System.Data.Entity;
using Microsoft.Practices.Unity;
using ZentaNor.SyncClient.Common.Migrations;

namespace ZentaNor.SyncClient.Common.DAL
{
    public class DalModule : UnityContainerExtension
    {
        protected override void Initialize()
        {  
            Container
                .RegisterType<INdSyncStorage, NdSyncStorage>(new PerResolveLifetimeManager())
                .RegisterType<INdContainerLinkManager, NdContainerLinkManager>(new ContainerControlledLifetimeManager())
                .RegisterType<IRecentlySyncedDocumentsAdapter, RecentlySyncedDocumentsAdapter>(new ContainerControlledLifetimeManager())
                .RegisterType<INdSyncStorageProvider, NdSyncStorageProvider>(new ContainerControlledLifetimeManager())
                .RegisterType<ISuspiciousActivitiesAdapter, SuspiciousActivitiesAdapter>(new ContainerControlledLifetimeManager())
                .RegisterType<ICircuitBreakerActivitiesAdapter, CircuitBreakerActivitiesAdapter>(new ContainerControlledLifetimeManager())
                .RegisterType<ISyncContainerOperationsAdapter, SyncContainerOperationsAdapter>(new ContainerControlledLifetimeManager());

            /* Migration */
            Database.SetInitializer(new MigrateDatabaseToLatestVersion<NdSyncStorage, Configuration>());
        }
    }
}
