/*
 * Pollable outcome of the first profile dialog. It exposes a readiness flag, the integer outcome,
 * the document id and the attributes to COM. InitializeResult is hidden from COM and receives all
 * three values in one call.
 */
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("860F7645-D92A-4873-9CD5-7FFD393885CE")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IEditProfileResult
    {
        [DispId(1)]
        bool ResultReady { get; }

        [DispId(2)]
        int Result { get; }

        [DispId(3)]
        string DocumentId { get; }

        [DispId(4)]
        IProfileAttributesCollection ProfileAttributes { get; }

        [ComVisible(false)]
        void InitializeResult(ExtensibilityResult result, string documentId, IProfileAttributesCollection profileAttributes);
    }
}
