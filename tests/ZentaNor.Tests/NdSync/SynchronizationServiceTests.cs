/*
 * Checks that an NdSynchronizationService built with no arguments finds its path helper, overlay
 * icon manager, context menu provider and menu handler in InjectionContainer.Current, and that it
 * turns an 8.3 short path into its long form before asking them. The test puts a Unity container
 * in the process-wide InjectionContainer.Current and restores the previous one afterwards, so it
 * belongs to the collection that runs without parallel tests.
 */
using System.Linq;
using Microsoft.Practices.Unity;
using Moq;
using Xunit;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using ZentaNor.SyncClient.Service.Abstract;
using ZentaNor.SyncClient.Service.Concrete;

namespace ZentaNor.Tests.NdSync
{
    // Job D6: the pipe service answers the Explorer extensions from the running ndSync (handled in process here).
    [Collection("ndSync service")]
    public class SynchronizationServiceTests
    {
        [Fact]
        public void TheServiceTakesItsHandlersFromTheApplicationContainerAndAnswersForLongPaths()
        {
            // The mocked path helper calls this path short and maps it to longPath; the other
            // services know only longPath, so a right answer proves the service converted it.
            const string shortPath = @"C:\Users\me\ndSync\MATTER~1\a.docx";
            const string longPath = @"C:\Users\me\ndSync\Matter 2024\a.docx";

            var pathHelper = Mock.Of<IPathHelper>(helper =>
                helper.CheckIfShortFileSystemPath(shortPath) == true && helper.GetFileSystemLongPath(shortPath) == longPath);
            // Asked for any path but longPath, this mock gives the enum's default value, not
            // Synced.
            var overlayIcons = Mock.Of<IOverlayIconManager>(manager => manager.GetOverlayIconType(longPath) == OverlayIconType.Synced);
            var syncItem = new SyncItem { EnvelopeId = "E1", LocalName = "a.docx" };
            var menuItem = new NdSyncContextMenuItem("Get link", NdSyncContextMenuActionType.GetItemLink, true, syncItem);
            // The predicate matches only an array holding exactly longPath; any other array does
            // not get menuItem back.
            var menuProvider = Mock.Of<INdSyncContextMenuProvider>(provider =>
                provider.GetContextMenuItems(It.Is<string[]>(paths => paths.Single() == longPath)) == new[] { menuItem });
            var menuHandler = new Mock<INdSyncContextMenuHandler>();

            var container = new UnityContainer()
                .RegisterInstance(pathHelper)
                .RegisterInstance(overlayIcons)
                .RegisterInstance(menuProvider)
                .RegisterInstance(menuHandler.Object)
                .RegisterType<INdSynchronizationService, NdSynchronizationService>();
            // Kept so the finally block can put back whatever container other code had set.
            var previousContainer = InjectionContainer.Current;
            InjectionContainer.Current = new UnityContainerWrapper(container);

            try
            {
                // Made with new rather than resolved, so the services it uses can only come from
                // InjectionContainer.Current.
                var service = new NdSynchronizationService();

                Assert.Equal(OverlayIconType.Synced, service.GetOverlayIconType(shortPath));

                var answeredItem = Assert.Single(service.GetNdSyncContextMenuItems(new[] { shortPath }));
                var answeredSyncItem = Assert.Single(answeredItem.RelatedSyncItems);
                // The service hands back a different SyncItem object that still carries the
                // provider's EnvelopeId.
                Assert.NotSame(syncItem, answeredSyncItem);
                Assert.Equal("E1", answeredSyncItem.EnvelopeId);

                service.ExecuteContextMenuItemAction(answeredItem);
                // The handler must receive the very item the service returned, not the provider's
                // original.
                menuHandler.Verify(handler => handler.ExecuteContextMenuItemAction(answeredItem));
            }
            finally
            {
                // Restored even when an assert fails, so the Unity container never leaks into
                // later tests.
                InjectionContainer.Current = previousContainer;
            }
        }
    }

    // The tests that set the client's one InjectionContainer.Current run one at a time, with no other test beside them.
    [CollectionDefinition("ndSync service", DisableParallelization = true)]
    public class NdSyncServiceCollection
    {
    }
}
