using System.Collections.Generic;
using System.Linq;
using Hangfire;
using Hangfire.Storage;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;

namespace ZentaNor.LDService.SyncService.Infrastructure
{
    /// <summary>
    /// Counts the elements of Hangfire sets (the running and failed jobs tracked per cabinet).
    /// </summary>
    public class HangfireSetStorage : IHangfireSetStorage
    {
        public List<HangfireSetElementsCounter> CountSetElementsByKeys(List<string> keys)
        {
            using (var connection = (JobStorageConnection)JobStorage.Current.GetConnection())
            {
                return keys.Select(key => new HangfireSetElementsCounter { SetKey = key, ElementsCount = (int)connection.GetSetCount(key) })
                    .ToList();
            }
        }
    }
}
