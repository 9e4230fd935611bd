/*
 * Declares an overlay icon lookup, either by full local path or by envelope and parent container
 * identifiers, plus an icon update by path.
 */
using ZentaNor.SyncClient.Common.Infrastructure.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface IOverlayIconManager
    {
        OverlayIconType GetOverlayIconType(string itemFullPath);
        OverlayIconType GetOverlayIconType(string itemEnvelopeId, string parentContainerEnvelopeId);
        void UpdateOverlayIcon(string itemFullPath);
    }
}
