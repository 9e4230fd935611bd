/*
 * Supplies a Windows shell icon overlay that marks a path with the unsynced icon. For each path, a
 * local check runs first, then the sync service reports the path's overlay type. The overlay shows
 * only when that type is NotSynced.
 */
using SharpShell.Interop;
using System.Drawing;
using System.Runtime.InteropServices;
using ZentaNor.NotSynchronizedIconOverlayHandler.Properties;
using ZentaNor.SyncServiceClient;

namespace ZentaNor.NotSynchronizedIconOverlayHandler
{
	[ComVisible(true)]
	[Guid(NdNotSynchronizedIconOverlayHandlerGuid)]
	public class NotSynchronizedIconOverlayHandler : SharpShell.SharpIconOverlayHandler.SharpIconOverlayHandler
	{
		// ReSharper disable once InconsistentNaming
		private const string NdNotSynchronizedIconOverlayHandlerGuid = "fbb85a92-d9d6-48b4-a8c2-86b889b87e96";
		
		/// <summary>
		/// One adapter is shared by every handler instance and every overlay query.
		/// </summary>
		private static readonly NdSynchronizationServiceAdapter serviceAdapter = new NdSynchronizationServiceAdapter();

		protected override bool CanShowOverlay(string path, FILE_ATTRIBUTE attributes)
        {
            // The cheap local test runs first, so paths that fail it never cause a service call.
            if (!NdSyncHelper.CheckIfNdSyncItem(path))
                return false;

            var overlayIconType = serviceAdapter.CallServiceWithResult(client => client.GetOverlayIconType(path));
			return overlayIconType == SyncServiceClient.NdSynchronizationService.OverlayIconType.NotSynced;
		}

		protected override Icon GetOverlayIcon()
		{
			return Resources.UnsyncedItem;
		}

		protected override int GetPriority()
		{
			// Icon overlays with a higher priority take precedence.
			return 0;
		}
	}
}
