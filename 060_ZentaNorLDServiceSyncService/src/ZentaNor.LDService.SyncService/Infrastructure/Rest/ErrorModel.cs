/*
 * Plain data holder for an error: numeric id, description, an auto-correct flag and a dictionary
 * of extra details.
 */
using System.Collections.Generic;

namespace ZentaNor.LDService.SyncService.Infrastructure.Rest
{
    public class ErrorModel
    {
        public long Id { get; set; }

        public string Description { get; set; }

        public bool AutoCorrect { get; set; }

        public Dictionary<string, object> Info { get; set; }
    }
}
