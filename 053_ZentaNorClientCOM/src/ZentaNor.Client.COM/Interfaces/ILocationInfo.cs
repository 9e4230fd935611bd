using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    
    /// <summary>
    /// Interface that represents a location where the user has selected.
    /// </summary>
    [Guid("63BBBC30-410A-4FE6-B3B7-0E920E00A957")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ILocationInfo
    {
        /// <summary>
        /// Profile attributes associated with the selected location.
        /// </summary>
        [DispId(1)]
        IProfileAttributesCollection ProfileAttributes { get; set; }

        /// <summary>
        /// Path of the selected location.
        /// </summary>
        [DispId(2)]
        string ContainerPath { get; }

        /// <summary>
        /// Id of the cabinet corresponding to the location.
        /// </summary>
        [DispId(3)]
        string CabinetId { get; }

        /// <summary>
        /// Id of the location folder.
        /// </summary>
        [DispId(4)]
        string ContainerId { get; }
    }
}
