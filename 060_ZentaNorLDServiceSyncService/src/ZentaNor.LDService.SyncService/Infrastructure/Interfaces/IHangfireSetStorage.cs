/*
 * Counts the elements of Hangfire sets and returns one counter for each given key.
 */
using System.Collections.Generic;

namespace ZentaNor.LDService.SyncService.Infrastructure.Interfaces
{
    public interface IHangfireSetStorage
    {
        List<HangfireSetElementsCounter> CountSetElementsByKeys(List<string> keys);
    }
}
