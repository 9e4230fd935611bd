/*
 * Remembers the last advanced search for each user and cabinet pair, storing the parameters as
 * JSON and returning them deserialized.
 */
using System.Linq;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Models;
using ZentaNor.Client.Dal.Abstract;
using ZentaNor.Client.Dal.Models;

namespace ZentaNor.Client.Dal
{
    public class AdvancedSearchRepository : GenericRepository<AdvancedSearchEntity>
    {
        /// <summary>
        /// Treats the user and cabinet pair as unique, and SingleOrDefault throws on duplicates.
        /// The call resolves to the base predicate-based Get, not the overload below.
        /// </summary>
        private AdvancedSearchEntity Find(string userId, string cabId)
        {
            return Get(x => x.UserId == userId && x.CabinetId == cabId).SingleOrDefault();
        }

        public AdvancedSearchRepository(IDbContext storage)
            : base(storage)
        {

        }

        public void AddOrUpdate(string userId, string cabId, AdvancedSearchParameters searchParameters)
        {
            // Serialized once and stored by whichever branch runs.
            var serializedParams = searchParameters.OptionsToJson();

            var existingEntity = Find(userId, cabId);
            if (existingEntity != null)
            {
                // Only the stored search text changes on update. The existing entity's keys are
                // left as they are.
                existingEntity.LastSearch = serializedParams;
            }
            else
            {
                Insert(new AdvancedSearchEntity
                {
                    UserId = userId,
                    CabinetId = cabId,
                    LastSearch = serializedParams
                });
            }
        }

        public AdvancedSearchParameters Get(string userId, string cabId)
        {
            // Returns null when no entry exists for the user and cabinet pair.
            return Find(userId, cabId)?.LastSearch.JsonToOptions<AdvancedSearchParameters>();
        }
    }
}
