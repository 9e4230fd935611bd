/*
 * Answers for a FilterModel what synchronization may do: store metadata for a set of versions,
 * sync from a FlexStore location or download a version's content, and whether attachments and
 * locations are synchronized at all.
 */
using System.Collections.Generic;
using ZentaNor.LDService.Common.Models;
using ZentaNor.Rest.Client.DTO;

namespace ZentaNor.LDService.SyncService.Infrastructure.Interfaces
{
    public interface ISynchronizationFilter
    {
        bool CanStoreMetadata(FilterModel filter, List<NdVersionInformation> versions);

        bool CanSyncFromFlexStoreLocation(FilterModel filter, string flexStoreId);

        bool CanDownloadContent(FilterModel filter, NdVersionInformation versionInfo);

        bool ShouldSynchronizeAttachments(FilterModel filter);

        bool ShouldSynchronizeLocations(FilterModel filter);
    }
}
