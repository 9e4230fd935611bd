/*
 * A process name marked for binary serialization, and a plain collection type that holds such
 * entries.
 */
using System.Collections.ObjectModel;

namespace ZentaNor.Client.Common.Models
{
    [System.Serializable]
    public class ProcessInfo
    {
        public string Name { get; set; }
    }

    public class ProcessInfoCollection : Collection<ProcessInfo>
    {
    }
}
