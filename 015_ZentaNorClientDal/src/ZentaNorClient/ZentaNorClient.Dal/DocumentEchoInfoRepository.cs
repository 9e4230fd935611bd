/*
 * Queries document echo records, which are identified by local file name and scoped by user id.
 * Some lookups eagerly load related profile attributes through Include, and others return the bare
 * entity.
 */
using System;
using System.Linq;
using ZentaNor.Client.Dal.Abstract;
using ZentaNor.Client.Dal.Models;
using System.Data.Entity;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Interfaces;

namespace ZentaNor.Client.Dal
{
    public class DocumentEchoInfoRepository : GenericRepository<DocumentEchoInfoEntity>
    {
        public DocumentEchoInfoRepository(IDbContext storage)
            : base(storage)
        {

        }

        /// <summary>
        /// Expects ids[0] as the local file name and ids[1] as the user id, both strings. Passing
        /// fewer ids throws, and SingleOrDefault throws if several records match.
        /// </summary>
        public override DocumentEchoInfoEntity GetByID(params object[] ids)
        {
            string id = (string)ids[0];
            string userId = (string)ids[1];
            {
                return dbSet.Include(x => x.NdDocumentEchoInfoEntity.ProfileAttributes).SingleOrDefault(x => x.LocalFileName == id && x.UserId == userId);
            }
        }

        public DocumentEchoInfoEntity GetByWithoutNestedProperties(params object[] ids)
        {
            var localFileName = ids[0];
            var userId = (string)ids[1];
            // Looks up by file name alone through the base lookup. The record is returned only
            // when its UserId equals the given user, otherwise null.
            var echoesInfo = base.GetByID(localFileName);
            if (echoesInfo.NullCheck(e => e.UserId == userId, false))
                return echoesInfo;
            else
                return null;
        }

        public DateTime GetMinAccessed(string userId, params EchoingFileStateEntity[] states)
        {
            // Earliest AccessedUtcTicks among the user's records in any of the listed states. An
            // empty states array or no matches gives DateTime.MaxValue.
            var minTicks = dbSet.Where(info => info.UserId == userId && states.Contains(info.State)).Min(info => (long?)info.AccessedUtcTicks);
            return minTicks != null ? new DateTime(minTicks.Value, DateTimeKind.Utc).ToLocalTime() : DateTime.MaxValue;
        }

        public DocumentEchoInfoEntity Find(string filePath)
        {
            return dbSet.Find(filePath);
        }

        public DocumentEchoInfoEntity FindIncludingAttributes(string filePath)
        {
            // Uses the same Include as GetByID but has no user filter.
            return dbSet.Include(x => x.NdDocumentEchoInfoEntity.ProfileAttributes).SingleOrDefault(x => x.LocalFileName.Equals(filePath));
        }
    }
}
