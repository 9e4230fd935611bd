/*
 * Check-in outcome that carries only the inherited result code. InitializeResult stores the code
 * and then sets ResultReady.
 */
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("DA6D44C6-9846-43F0-A2F4-217D891FD348")]
    [ProgId("ZentaNor.CheckInResult")]
    [ComDefaultInterface(typeof(Interfaces.ICheckInResult))]
    public class CheckInResult : BaseOperationResult, Interfaces.ICheckInResult
    {
        public void InitializeResult(ExtensibilityResult result)
        {
            Result = (int) result;
            SetResultReadyState();
        }

        public override string ToString()
        {
            // Result appears here as the raw integer, not the enum member name.
            return $"ResultReady: {ResultReady}, Result: {Result}";
        }
    }
}
