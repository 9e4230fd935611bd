/*
 * Gives the generic DataBaseRepository base the NdProfileAttributeEntity type and the
 * DatabaseCollectionNames.NdProfileAttributes collection name.
 */
using ZentaNor.Client.Dal.Entities;

namespace ZentaNor.Client.Dal.Repositories
{
    public class NdProfileAttributesRepository : DataBaseRepository<NdProfileAttributeEntity>
    {
        protected override string CollectionName => DatabaseCollectionNames.NdProfileAttributes;
    }
}
