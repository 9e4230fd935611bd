/*
 * Captures which process and thread an event came from. Because the constructor and setters are
 * private, instances come only from GetSnapshot or from deserialization, and callers cannot alter
 * a snapshot afterwards.
 */
using System.Runtime.Serialization;
using System.Threading;

namespace ZentaNor.Client.Common.Contracts.Models.Splunk
{
    using System.Diagnostics;

    [DataContract]
    public class TargetProcessInfo
    {
        private TargetProcessInfo()
        {
        }

        /// <summary>
        /// Reads the current process and the calling thread, so it must be called on the thread
        /// being described. ThreadName is null for an unnamed thread.
        /// </summary>
        public static TargetProcessInfo GetSnapshot()
        {
            var info = new TargetProcessInfo();

            var process = Process.GetCurrentProcess();
            info.ProcessId = process.Id.ToString();
            info.ProcessName = process.ProcessName;

            var thread = Thread.CurrentThread;
            info.ThreadId = thread.ManagedThreadId.ToString();
            info.ThreadName = thread.Name;
            return info;
        }

        [DataMember]
        public string ProcessId { get; private set; }

        [DataMember]
        public string ProcessName { get; private set; }

        [DataMember]
        public string ThreadId { get; private set; }

        [DataMember]
        public string ThreadName { get; private set; }
    }
}
