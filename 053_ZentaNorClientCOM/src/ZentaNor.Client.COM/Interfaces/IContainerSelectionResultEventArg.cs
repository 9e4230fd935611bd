using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Encapsulates informations about the result of the container selection dialog.
    /// </summary>
    [ComVisible(true)]
    [Guid("F5A8CF40-8A84-42CD-9C59-E3C22844D4B1")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IContainerSelectionResultEventArg
    {
        /// <summary>
        /// Gets the result of the container selection dialog: 1 - OK (a container is selected), 2 - Cancel.
        /// </summary>
        [DispId(1)]
        int Result { get; }
        /// <summary>
        /// Gets the path of the selected container formatted as a breadcrumb string like this: Personal|Container_1|Container_2...|Container_N.
        /// </summary>
        [DispId(2)]
        string ContainerPath { get; }
        /// <summary>
        /// Gets the ID of the cabinet in which the container is located.
        /// </summary>
        [DispId(3)]
        string CabinetId { get; }
        /// <summary>
        /// Gets the ID of the selected container.
        /// </summary>
        [DispId(4)]
        string ContainerId { get; }
        /// <summary>
        /// Gets the profile attributes of the container.
        /// </summary>
        [DispId(5)]
        IProfileAttributesCollection ProfileAttributes { get; }
    }
}
