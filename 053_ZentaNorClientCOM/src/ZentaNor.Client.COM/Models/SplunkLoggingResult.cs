/*
 * Holds the outcome of a logging operation as a result object that is created empty and filled
 * later. InitializeResult stores the enum as the integer Result inherited from BaseOperationResult
 * and only then calls SetResultReadyState, so the ready state is set after the code is in place.
 */
namespace ZentaNor.Client.COM.Models
{
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.ComVisible(true)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComDefaultInterface(typeof(global::ZentaNor.Client.COM.Interfaces.ISplunkLoggingResult))]
    [global::System.Runtime.InteropServices.Guid("C199D68F-6405-4FFA-B6BE-02EEE9E20B39")]
    [global::System.Runtime.InteropServices.ProgId("ZentaNor.SplunkLoggingResult")]
    public class SplunkLoggingResult : global::ZentaNor.Client.COM.Models.BaseOperationResult, global::ZentaNor.Client.COM.Interfaces.ISplunkLoggingResult
    {
        public void InitializeResult(ExtensibilityResult result)
        {
            Result = (int)result;

            SetResultReadyState();
        }
    }

}
