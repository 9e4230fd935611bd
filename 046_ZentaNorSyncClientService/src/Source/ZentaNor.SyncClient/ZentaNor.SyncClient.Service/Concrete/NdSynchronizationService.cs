/*
 * Hosts one shared WCF service object that forwards overlay icon and context menu requests to
 * dependencies injected from the Unity container. Incoming paths pass through
 * ExtendToLongPathIfNeeded before they reach the overlay manager or menu provider. Access
 * violations during menu retrieval or execution are swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.ServiceModel;
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using ZentaNor.SyncClient.Service.Abstract;

namespace ZentaNor.SyncClient.Service.Concrete
{
    /// <summary>
    /// One instance serves every call with multiple concurrency, so calls can run in parallel on
    /// this object and its injected dependencies.
    /// </summary>
    [ServiceBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple,
        InstanceContextMode = InstanceContextMode.Single)]
    public class NdSynchronizationService : INdSynchronizationService
    {
        [Dependency]
        public IOverlayIconManager OverlayIconManager { get; set; }

        [Dependency]
        public INdSyncContextMenuProvider NdSyncContextMenuProvider { get; set; }

        [Dependency]
        public INdSyncContextMenuHandler NdSyncContextMenuHandler { get; set; }

        [Dependency]
        public IPathHelper PathHelper { get; set; }

        public NdSynchronizationService()
        {
            var container = (InjectionContainer.Current as UnityContainerWrapper).Container;
            // If the contract isn't registered, BuildUp is skipped and all four dependency
            // properties stay null.
            if (!container.IsRegistered<INdSynchronizationService>())
            {
                return;
            }

            container.BuildUp(this);
        }

        public OverlayIconType GetOverlayIconType(string itemFullPath)
        {
            return OverlayIconManager.GetOverlayIconType(ExtendToLongPathIfNeeded(itemFullPath));
        }

        /// <summary>
        /// This attribute lets the catch below receive AccessViolationException, which the runtime
        /// otherwise doesn't deliver to managed catch blocks.
        /// </summary>
        [HandleProcessCorruptedStateExceptions, System.Security.SecurityCritical]
        public NdSyncContextMenuItem[] GetNdSyncContextMenuItems(IEnumerable<string> selectedItemsPaths)
        {
            try
            {
                // Select is deferred, so ToArray below runs the path extension once per path.
                selectedItemsPaths = selectedItemsPaths.Select(ExtendToLongPathIfNeeded);
                // A null result from the provider becomes an empty array, so this method never
                // returns null.
                var menuItems = NdSyncContextMenuProvider.GetContextMenuItems(selectedItemsPaths.ToArray()) ?? new NdSyncContextMenuItem[0];
                foreach (var ndSyncContextMenuItem in menuItems)
                {
                    // Each menu item's related items are replaced by a new list holding one
                    // SyncItem built from each entry.
                    ndSyncContextMenuItem.RelatedSyncItems = ndSyncContextMenuItem.RelatedSyncItems.Select(syncItem => new SyncItem(syncItem)).ToList();
                }

                return menuItems;
            }
            catch (AccessViolationException)
            {
                return new NdSyncContextMenuItem[0];
            }

        }

        [HandleProcessCorruptedStateExceptions, System.Security.SecurityCritical]
        public void ExecuteContextMenuItemAction(NdSyncContextMenuItem ndSyncContextMenuItem)
        {
            try
            {
                NdSyncContextMenuHandler.ExecuteContextMenuItemAction(ndSyncContextMenuItem);
            }
            catch (AccessViolationException)
            {
                return;
            }
        }

        private string ExtendToLongPathIfNeeded(string itemFullPath)
        {
            // A path that PathHelper reports as short is replaced by its long form, and any other
            // path is returned unchanged.
            return PathHelper.CheckIfShortFileSystemPath(itemFullPath) ? PathHelper.GetFileSystemLongPath(itemFullPath) : itemFullPath;
        }
    }
}
