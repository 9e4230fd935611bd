/*
 * Event argument for the first profile dialog. It carries the integer outcome, the document id and
 * the resulting profile attribute collection at dispatch ids 1 to 3.
 */
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("F286B10F-AD8D-4720-81DE-FD9D493FC34D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IEditProfileEventArg
    {
        [DispId(1)]
        int Result { get; }

        [DispId(2)]
        string DocumentId { get; }

        [DispId(3)]
        IProfileAttributesCollection ProfileAttributes { get; }
    }
}
