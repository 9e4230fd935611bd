/*
 * Dispatch event interface whose ValidateAsyncEvent method matches ValidateProfileEventHandler, so
 * COM clients can receive validation results as events.
 */
using ZentaNor.Client.COM.Helpers;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [GuidAttribute("344E5BFA-63A6-45C6-A22B-0573439269B8")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IValidateProfileEvents
    {
        [DispId(1)]
        void ValidateAsyncEvent(object sender, IValidateProfileEventArg arg);
    }
}
