/*
 * Dispatch-only event argument that carries the integer outcome of starting an import session,
 * bound to dispatch id 1.
 */
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("3B9B81B0-82F9-4601-B5D7-4424473876E9")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentsImportSessionInitializationResultEventArg
    {
        [DispId(1)]
        int Result { get; }
    }
}
