/*
 * Holds descriptive context for a logging event as seven settable strings: caller, severity,
 * environment, and process and thread details. Even the process and thread ids are strings, so
 * nothing here checks or parses them. COM clients reach the values only through ISplunkEventInfo.
 */
namespace ZentaNor.Client.COM.Models
{
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.ComVisible(true)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComDefaultInterface(typeof(global::ZentaNor.Client.COM.Interfaces.ISplunkEventInfo))]
    [global::System.Runtime.InteropServices.Guid("D388E9AE-E96E-4D7B-BD45-5BA27E69CE20")]
    [global::System.Runtime.InteropServices.ProgId("ZentaNor.SplunkEventInfo")]
    public class SplunkEventInfo : global::ZentaNor.Client.COM.Interfaces.ISplunkEventInfo
    {
        public string Caller { get; set; }

        public string Severity { get; set; }

        public string EnvironmentInfo { get; set; }

        public string ProcessId { get; set; }

        public string ProcessName { get; set; }

        public string ThreadId { get; set; }

        public string ThreadName { get; set; }

        public override string ToString()
        {
            // Unset properties are null and print as empty text after their labels.
            return string.Format("Caller: {0}, Severity: {1}, EnvironmentInfo: {2}, ProcessId: {3}, ProcessName: {4}, ThreadId: {5}, ThreadName: {6}", Caller, Severity, EnvironmentInfo, ProcessId, ProcessName, ThreadId, ThreadName);
        }
    }

}
