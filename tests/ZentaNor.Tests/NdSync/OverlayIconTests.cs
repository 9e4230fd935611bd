/*
 * Runs NdSynchronizationService, resolved through the global InjectionContainer, on top of a real
 * OverlayIconManager and PathHelper. The folder's items are placed straight in the memory cache. A
 * path inside the root maps to Synced or NotSynced by the cached item's IsSynchronized flag, and
 * an unknown name or a path outside the root gets None. The container is swapped in for the test
 * and restored afterwards, and the named collection keeps its tests from running in parallel with
 * each other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Practices.Unity;
using Moq;
using Xunit;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Interfaces;
using ZentaNor.SyncClient.Service.Abstract;
using ZentaNor.SyncClient.Service.Concrete;
using IEnvironmentHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IEnvironmentHelper;

namespace ZentaNor.Tests.NdSync
{
    // Job D7: the overlay icon that Explorer's handlers (004 synced, 029 not synced) ask the running ndSync for, decided by
    // the 003 OverlayIconManager behind the 046 service (the pipe between them does not run under Mono).
    [Collection("ndSync service")]
    public class OverlayIconTests
    {
        [Fact]
        public void SyncedAndNotSyncedItemsOfTheNdSyncFolderGetTheirIconsAndOtherPathsNone()
        {
            // The folder name is random, so its cache entry cannot clash with another run; the
            // folder is never created on disk.
            var root = Path.Combine(Path.GetTempPath(), "ndSync");
            var folder = "Matter " + Guid.NewGuid().ToString("N");
            var rootLocation = Mock.Of<INdSyncRootFolderLocationProvider>(provider => provider.NdSyncRootFolderPath == root);
            var pathHelper = new PathHelper(Mock.Of<IPathNormalizer>(), rootLocation, Mock.Of<IEnvironmentHelper>());

            // The folder's content as the manager keeps it after reading it from the local database.
            var cache = new MemoryCacheManager();
            // The cache key is the folder path relative to the root, and items are found by
            // LocalName; "Pending.docx" below differs only in case and still maps to pending.docx.
            cache.Set(folder, new List<SyncItem>
            {
                new SyncItem { LocalName = "synced.docx", IsLinked = true, IsSynchronized = true },
                new SyncItem { LocalName = "pending.docx", IsLinked = true, IsSynchronized = false }
            });

            var userAdapter = Mock.Of<IUserAdapter>(adapter => adapter.GetCurrentUserId() == OperationResult.Successful("user"));
            var overlayIcons = new OverlayIconManager(Mock.Of<INdSyncStorageProvider>(), pathHelper, cache, userAdapter,
                Mock.Of<IEnvironmentHelper>(), Mock.Of<ISynchronizationHelper>(), Mock.Of<IExceptionLogger>(),
                Mock.Of<ISynchronizationFactory<List<SyncItem>>>());

            var container = new UnityContainer()
                .RegisterInstance<IPathHelper>(pathHelper)
                .RegisterInstance<IOverlayIconManager>(overlayIcons)
                .RegisterInstance(Mock.Of<INdSyncContextMenuProvider>())
                .RegisterInstance(Mock.Of<INdSyncContextMenuHandler>())
                .RegisterType<INdSynchronizationService, NdSynchronizationService>();
            // The previous global container is saved so the finally block restores it even when an
            // assertion fails.
            var previousContainer = InjectionContainer.Current;
            InjectionContainer.Current = new UnityContainerWrapper(container);

            try
            {
                // Built without arguments, the service takes its dependencies from
                // InjectionContainer.Current, which is why that global is set first.
                var service = new NdSynchronizationService();

                Assert.Equal(OverlayIconType.Synced, service.GetOverlayIconType(Path.Combine(root, folder, "synced.docx")));
                Assert.Equal(OverlayIconType.NotSynced, service.GetOverlayIconType(Path.Combine(root, folder, "Pending.docx")));
                Assert.Equal(OverlayIconType.None, service.GetOverlayIconType(Path.Combine(root, folder, "local only.docx")));
                // This path has the same folder and name but lies under the temp directory,
                // outside the ndSync root, so it gets no icon.
                Assert.Equal(OverlayIconType.None, service.GetOverlayIconType(Path.Combine(Path.GetTempPath(), folder, "synced.docx")));
            }
            finally
            {
                InjectionContainer.Current = previousContainer;
            }
        }
    }
}
