/*
 * Payload for ValidateAsyncEvent, holding only the integer validation result at dispatch ID 1.
 */
using ZentaNor.Client.COM.Helpers;
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("9BCC451D-831B-497A-A6A1-1161126FAC90")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IValidateProfileEventArg
    {
        [DispId(1)]
        int Result { get; }
    }
}
