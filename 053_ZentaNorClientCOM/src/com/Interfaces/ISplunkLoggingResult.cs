/*
 * Polled logging result with ResultReady and Result. Unlike ISaveResult and similar result
 * interfaces, InitializeResult here stays COM-visible at dispatch ID 3.
 */
using ZentaNor.Client.COM.Helpers;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("B9CD404C-2E05-4B02-BCF3-4CE6177D79D0")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISplunkLoggingResult
    {
        [DispId(1)]
        bool ResultReady { get; }

        [DispId(2)]
        int Result { get; }

        [DispId(3)]
        void InitializeResult(ExtensibilityResult result);
    }
}
