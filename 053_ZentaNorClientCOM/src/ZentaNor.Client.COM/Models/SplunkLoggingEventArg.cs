/*
 * Carries only the result code of a logging operation to event handlers. The enum passed to the
 * constructor is stored as an int with a private setter, so COM clients read a plain number that a
 * handler cannot change. There is no ToString override.
 */
namespace ZentaNor.Client.COM.Models
{
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.ComVisible(true)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComDefaultInterface(typeof(global::ZentaNor.Client.COM.Interfaces.ISplunkLoggingEventArg))]
    [global::System.Runtime.InteropServices.Guid("61663BE6-D733-44AF-9BDF-7D1D212B2060")]
    [global::System.Runtime.InteropServices.ProgId("ZentaNor.SplunkLoggingEventArg")]
    public class SplunkLoggingEventArg : global::ZentaNor.Client.COM.Interfaces.ISplunkLoggingEventArg
    {
        public SplunkLoggingEventArg(ExtensibilityResult result)
        {
            Result = (int)result;
        }

        public int Result { get; private set; }
    }

}
