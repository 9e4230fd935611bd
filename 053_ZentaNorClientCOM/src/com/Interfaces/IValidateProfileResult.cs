/*
 * Polled validation outcome with ResultReady and ValidationResult. InitializeResult takes a plain
 * int rather than an ExtensibilityResult and stays COM-visible at dispatch ID 3.
 */
using ZentaNor.Client.COM.Helpers;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [GuidAttribute("4B1AE148-C91D-464F-99A3-F01ABF7C4271")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IValidateProfileResult
    {
        [DispId(1)]
        bool ResultReady { get; }
        [DispId(2)]
        int ValidationResult { get; }
        [DispId(3)]
        void InitializeResult(int result);
    }
}
