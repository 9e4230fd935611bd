/*
 * Shows the synced-item overlay icon on an Explorer item only when its path passes the sync-item
 * check and the synchronization service reports the overlay type as Synced.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using ZentaNor.SyncServiceClient;
using ZentaNor.SyncServiceClient.NdSynchronizationService;
using SharpShell.Attributes;
using SharpShell.Interop;
using SharpShell.SharpIconOverlayHandler;

namespace ZentaNor.SynchronizedIconOverlayHandler
{
    [ComVisible(true)]
    [Guid(NdSynchronizedIconOverlayHandlerGuid)]
    [DisplayName(" NdSyncSynchronizedIcon")]
    public class NdSynchronizedIconOverlayHandler : SharpIconOverlayHandler
    {
        private const string NdSynchronizedIconOverlayHandlerGuid = "f075701c-8554-459d-9cf8-7d5e01365463";
        /// <summary>
        /// Static, so every handler instance shares one adapter for its service calls.
        /// </summary>
        private static readonly NdSynchronizationServiceAdapter serviceAdapter = new NdSynchronizationServiceAdapter();

        protected override bool CanShowOverlay(string path, FILE_ATTRIBUTE attributes)
        {
            // The && short-circuits, so the service is queried only for paths that pass the local
            // check.
            return NdSyncHelper.CheckIfNdSyncItem(path) && serviceAdapter.CallServiceWithResult(client => client.GetOverlayIconType(path)) == OverlayIconType.Synced;
        }

        protected override Icon GetOverlayIcon()
        {
            return Properties.Resources.SyncedItem;
        }

        protected override int GetPriority()
        {
            // In the shell's 0–100 range, 0 is the highest overlay priority.
            return 0;
        }
    }
}
