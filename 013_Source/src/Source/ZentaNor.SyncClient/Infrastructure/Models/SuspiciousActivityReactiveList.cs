/*
 * A reactive list of suspicious activity view models that is also a table for CSV export. Each
 * activity gives one row of six strings, and Accept returns the visitor's CSV for this list.
 */
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using ZentaNor.SyncClient.Properties;
using ZentaNor.SyncClient.ViewModels;

namespace ZentaNor.SyncClient.Infrastructure.Models
{
    /// <summary>
    /// The suspicious activities shown by the ransomware dialog, as a table that can be written to CSV.
    /// </summary>
    public class SuspiciousActivityReactiveList : ReactiveList<SuspiciousActivityViewModel>, IVisitable
    {
        public SuspiciousActivityReactiveList(IEnumerable<SuspiciousActivityViewModel> suspiciousActivities)
            : base(suspiciousActivities)
        {
        }

        public string TableHeader => Resources.SuspiciousActivitiesTableHeader;

        /// <summary>
        /// The first five column names are the circuit breaker ones; the sixth adds the sync
        /// status.
        /// </summary>
        public List<string> Headers => new List<string>
        {
            Resources.CircuitBreakerActivityTypeHeader,
            Resources.CircuitBreakerActivityNameHeader,
            Resources.CircuitBreakerActivityPreviousNameHeader,
            Resources.CircuitBreakerActivityPathHeader,
            Resources.CircuitBreakerActivityDocumentIdHeader,
            Resources.CircuitBreakerActivitySyncStatusHeader
        };

        /// <summary>
        /// Column order must match Headers; a row that adds, drops or moves a value here breaks the
        /// match.
        /// </summary>
        public List<string>[] GetAllData()
        {
            return this
                .Select(activity => new List<string>
                {
                    activity.ActivityType,
                    activity.ItemName,
                    activity.ItemPreviousName,
                    activity.ItemPath,
                    activity.SyncItemIdentifier,
                    activity.SyncStatus
                })
                .ToArray();
        }

        /// <summary>
        /// Passes this list to the visitor so it can read the table members.
        /// </summary>
        public string Accept(CSVWritingVisitor visitor)
        {
            return visitor.Visit(this);
        }
    }
}
