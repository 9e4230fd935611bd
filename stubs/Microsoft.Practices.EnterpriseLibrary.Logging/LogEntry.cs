// Stand-in for Enterprise Library's LogEntry (Microsoft.Practices.EnterpriseLibrary.Logging): a message, the categories it
// is logged under, and its extended properties.
using System.Collections.Generic;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    public class LogEntry
    {
        public string Message { get; set; }

        public ICollection<string> Categories { get; set; } = new List<string>();

        public IDictionary<string, object> ExtendedProperties { get; set; } = new Dictionary<string, object>();
    }
}
