/*
 * Slimmer event argument for the second profile dialog, holding only the integer outcome and the
 * document id.
 */
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("38436FF9-6B4A-4B39-A5D4-10EA19F36AED")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IEditProfileEventArg2
    {
        [DispId(1)]
        int Result { get; }

        [DispId(2)]
        string DocumentId { get; }
    }
}
