using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Multiple selection dialog event arguments exposed as a COM object.
    /// </summary>
    [Guid("9C0D4E48-4CAD-4343-8992-E632651C9CE1")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IMultipleSelectionDialogEventsArg
    {
        /// <summary>
        /// Result of the multiple selection operation.
        /// </summary>
        [DispId(1)]
        int Result { get; }

        /// <summary>
        /// Collection containing the information about the user selected locations.
        /// </summary>
        [DispId(2)]
        ILocationInfoCollection LocationsInfoCollection { get; }
    }
}
