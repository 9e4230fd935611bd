/*
 * Pollable outcome returned by IEditProfileDialog2, holding a readiness flag, the integer outcome
 * and the document id. The COM-hidden InitializeResult takes the outcome and the id together.
 */
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("1EA86883-3945-4A47-B227-BCF21719C12B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IEditProfileResult2
    {
        [DispId(1)]
        bool ResultReady { get; }

        [DispId(2)]
        int Result { get; }

        [DispId(3)]
        string DocumentId { get; }

        [ComVisible(false)]
        void InitializeResult(ExtensibilityResult result, string documentId);
    }
}
