/*
 * Contract for fetching the icon bitmap for a container type, in a small or a large size.
 */
using System.Windows.Media.Imaging;
using ZentaNor.SyncClient.Common.DAL.Models;

namespace ZentaNor.SyncClient.Infrastructure.AbstractEntity
{
    public interface INdContainerImageProvider
    {
        BitmapImage GetImage(NdSyncContainerType containerType, bool smallIcon);
    }
}
