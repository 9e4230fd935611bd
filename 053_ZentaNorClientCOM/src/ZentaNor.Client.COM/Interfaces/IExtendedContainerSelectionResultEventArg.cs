/*
 * Event form of the extended container selection result. It has the same fields except the
 * readiness flag, so each dispatch id here is one lower than in IExtendedContainerSelectionResult;
 * for example, ContainerPath is 2 here and 3 there.
 */
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("F3CD3B11-BA24-4445-BC83-1893BC99102D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IExtendedContainerSelectionResultEventArg
    {
        [DispId(1)]
        int Result { get; }

        [DispId(2)]
        string ContainerPath { get; }

        [DispId(3)]
        string CabinetId { get; }

        [DispId(4)]
        string ContainerId { get; }

        [DispId(5)]
        string FileName { get; }

        [DispId(6)]
        IProfileAttributesCollection ProfileAttributes { get; }
    }
}
