/*
 * Marks shell items with a container-limit overlay. For each path, a local check first filters out
 * non-NdSync items, then the shared service adapter is asked for the item's overlay type. The
 * embedded icon appears only when the answer is ContainerSyncedLimit.
 */
using System.Drawing;
using System.Runtime.InteropServices;

using ZentaNor.SyncServiceClient;
using ZentaNor.SyncServiceClient.NdSynchronizationService;

using SharpShell.Attributes;
using SharpShell.Interop;
using SharpShell.SharpIconOverlayHandler;

namespace ZentaNor.NdSynchronizedContainerLimitIconOverlayHandler
{
    [ComVisible(true)]
    [Guid(NdSynchronizedContainerLimitIconOverlayHandlerGuid)]
    public class NdSynchronizedContainerLimitIconOverlayHandler : SharpIconOverlayHandler
    {
        /// <summary>
        /// Feeds the Guid attribute, so changing it changes the COM class identity.
        /// </summary>
        private const string NdSynchronizedContainerLimitIconOverlayHandlerGuid = "F1C794E5-7672-4524-AA6F-C23B55C84A4A";

        /// <summary>
        /// Static, so every handler instance and call shares one adapter.
        /// </summary>
        private static readonly NdSynchronizationServiceAdapter serviceAdapter =
            new NdSynchronizationServiceAdapter();

        protected override bool CanShowOverlay(string path, FILE_ATTRIBUTE attributes)
        {
            // Cheap local filter that avoids a service call for unrelated paths.
            if (!NdSyncHelper.CheckIfNdSyncItem(path))
            {
                return false;
            }

            OverlayIconType overlayIconType =
                serviceAdapter.CallServiceWithResult<OverlayIconType>(client => client.GetOverlayIconType(path));

            return overlayIconType == OverlayIconType.ContainerSyncedLimit;
        }

        protected override int GetPriority()
        {
            // Shell overlay priorities run 0 to 100, and 0 is the highest.
            return 0;
        }

        protected override Icon GetOverlayIcon()
        {
            return Properties.Resources.ContainerLimitOverlay;
        }
    }
}
