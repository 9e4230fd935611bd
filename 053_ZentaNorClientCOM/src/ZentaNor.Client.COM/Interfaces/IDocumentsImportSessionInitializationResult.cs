/*
 * Result holder for starting an import session, exposed to COM as a dispatch-only interface.
 * Unlike the sibling result types, its InitializeResult is visible to COM clients at dispatch id
 * 3.
 */
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("B8B9AD47-7008-451C-B8CC-937EE3BC295C")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentsImportSessionInitializationResult
    {
        [DispId(1)]
        bool ResultReady { get; }

        [DispId(2)]
        int Result { get; }

        [DispId(3)]
        void InitializeResult(ExtensibilityResult result);
    }
}
