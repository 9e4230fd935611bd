/*
 * Event payload for a check-in. The result code is fixed by the constructor, while Message and
 * ExceptionDetails have public setters and can be filled after construction.
 */
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("FBC232AF-AA57-4F7D-9BDF-047BBCF67860")]
    [ProgId("ZentaNor.CheckInEventArg")]
    [ComDefaultInterface(typeof(Interfaces.ICheckInEventArg))]
    public class CheckInEventArg : Interfaces.ICheckInEventArg
    {
        public CheckInEventArg(ExtensibilityResult result)
        {
            Result = (int) result;
        }

        public int Result { get; private set; }

        public string Message { get; set; }

        public string ExceptionDetails { get; set; }
        
        public override string ToString()
        {
            // Only the result name is printed; Message and ExceptionDetails are left out.
            return $"Result: {(ExtensibilityResult) Result} ";
        }
    }
}
