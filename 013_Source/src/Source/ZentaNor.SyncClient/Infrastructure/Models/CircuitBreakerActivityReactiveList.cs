/*
 * A reactive list of circuit breaker activity view models that is also a table. The caption and
 * column names come from localized resources, and each activity gives one row of five strings.
 * Accept passes the list itself to the visitor and returns the CSV it builds.
 */
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using ZentaNor.SyncClient.Properties;
using ZentaNor.SyncClient.ViewModels;

namespace ZentaNor.SyncClient.Infrastructure.Models
{
    /// <summary>
    /// The activities that stopped synchronization (circuit breaker), as a table that can be written to CSV.
    /// </summary>
    public class CircuitBreakerActivityReactiveList : ReactiveList<CircuitBreakerActivityViewModel>, IVisitable
    {
        public CircuitBreakerActivityReactiveList(IEnumerable<CircuitBreakerActivityViewModel> circuitBreakerActivities)
            : base(circuitBreakerActivities)
        {
        }

        public string TableHeader => Resources.CircuitBreakerActivitiesTableHeader;

        /// <summary>
        /// A new list is built on each read, so changing it changes nothing here.
        /// </summary>
        public List<string> Headers => new List<string>
        {
            Resources.CircuitBreakerActivityTypeHeader,
            Resources.CircuitBreakerActivityNameHeader,
            Resources.CircuitBreakerActivityPreviousNameHeader,
            Resources.CircuitBreakerActivityPathHeader,
            Resources.CircuitBreakerActivityDocumentIdHeader
        };

        /// <summary>
        /// Column order must match Headers; rows are read when this is called, so later list
        /// changes show up in the next export.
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
                    activity.SyncItemIdentifier
                })
                .ToArray();
        }

        /// <summary>
        /// Lets the visitor call back into this table's members.
        /// </summary>
        public string Accept(CSVWritingVisitor visitor)
        {
            return visitor.Visit(this);
        }
    }
}
