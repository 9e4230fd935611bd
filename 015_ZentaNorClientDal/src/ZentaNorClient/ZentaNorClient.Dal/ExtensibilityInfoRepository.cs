/*
 * Upserts the display title for an extensibility client id, inserting a new record or retitling
 * the existing one.
 */
using ZentaNor.Client.Dal.Abstract;
using ZentaNor.Client.Dal.Models;
using System.Linq;

namespace ZentaNor.Client.Dal
{
    public class ExtensibilityInfoRepository : GenericRepository<ExtensibilityInfoEntity>
    {
        public ExtensibilityInfoRepository(IDbContext storage)
            : base(storage)
        {
        }

        public void SaveExtensibilityInfo(string clientId, string title)
        {
            // SingleOrDefault throws if more than one record shares the client id.
            var info = Get(i => i.ClientId.Equals(clientId)).SingleOrDefault();
            if (info == null)
            {
                Insert(new ExtensibilityInfoEntity { ClientId = clientId, Title = title });
            }
            else
            {
                info.Title = title;
            }
        }
    }
}
