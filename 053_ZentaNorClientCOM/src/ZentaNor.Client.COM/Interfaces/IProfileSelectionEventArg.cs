using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    
    /// <summary>
    /// Profile selection event arguments exposed as a COM object.
    /// </summary>
    [Guid("5043C10D-5A9E-4C4C-9E87-3E2A19622247")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IProfileSelectionEventArg
    {
        /// <summary>
        /// Result of the profile selection operation
        /// </summary>
        [DispId(1)]
        int Result { get; }

        /// <summary>
        /// Id of the search cabinet
        /// </summary>
        [DispId(2)]
        string CabinetId { get; }

        /// <summary>
        /// Profile attributes selected by user.
        /// </summary>
        [DispId(3)]
        IProfileAttributesCollection ProfileAttributes { get; }
    }
}
