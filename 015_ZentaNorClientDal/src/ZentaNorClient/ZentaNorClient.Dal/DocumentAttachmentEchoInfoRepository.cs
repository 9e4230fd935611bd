/*
 * Looks up attachment echo records by file path and finds a user's earliest creation time among
 * records whose state is not KEEPED.
 */
using System;
using System.Linq;
using ZentaNor.Client.Dal.Abstract;
using ZentaNor.Client.Dal.Models;


namespace ZentaNor.Client.Dal
{
    public class DocumentAttachmentEchoInfoRepository : GenericRepository<DocumentAttachmentEchoInfoEntity>
    {

        public DocumentAttachmentEchoInfoRepository(IDbContext storage)
            : base(storage)
        {
        }

        public DocumentAttachmentEchoInfoEntity Find(string filePath)
        {
            return dbSet.Find(filePath);
        }

        public DateTime GetMinCreationDate(string userId)
        {
            // Min over a nullable long yields null when no rows match, which becomes
            // DateTime.MaxValue. Otherwise the stored UTC ticks are converted to local time.
            var minTicks = dbSet.Where(info => info.UserId == userId && (int)info.StateValue != (int)EchoingFileStateEntity.KEEPED)
                .Min(info => (long?)info.CreatedUtcTicks);
            return minTicks != null ? new DateTime(minTicks.Value, DateTimeKind.Utc).ToLocalTime() : DateTime.MaxValue;
        }
    }
}
