/*
 * Gives the generic DataBaseRepository base the OutlookItemLocationMetadataEntity type and the
 * DatabaseCollectionNames.OutlookItemsLocationsMetadata collection name.
 */
using ZentaNor.Client.Dal.Entities;

namespace ZentaNor.Client.Dal.Repositories
{
    public class OutlookItemLocationsMetadataRepository : DataBaseRepository<OutlookItemLocationMetadataEntity>
    {
        protected override string CollectionName => DatabaseCollectionNames.OutlookItemsLocationsMetadata;
    }
}
