/*
 * Pollable outcome of a container selection. Besides the usual readiness flag and integer result,
 * it exposes a container path, cabinet id, container id, file name and profile attributes. All of
 * these are read-only over COM and are supplied together through InitializeResult, which COM
 * clients cannot call.
 */
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("37A0EBE6-C3C3-445A-9146-FFDACCEF2825")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IExtendedContainerSelectionResult
    {
        [DispId(1)]
        bool ResultReady { get; }

        [DispId(2)]
        int Result { get; }

        [DispId(3)]
        string ContainerPath { get; }

        [DispId(4)]
        string CabinetId { get; }

        [DispId(5)]
        string ContainerId { get; }

        [DispId(6)]
        string FileName { get; }

        [DispId(7)]
        IProfileAttributesCollection ProfileAttributes { get; }

        /// <summary>
        /// The parameters after result follow the order of the properties at dispatch ids 3 to 7.
        /// </summary>
        [ComVisible(false)]
        void InitializeResult(ExtensibilityResult result, string containerPath, string cabinetId, string containerId, string fileName, IProfileAttributesCollection attributes);
    }
}
