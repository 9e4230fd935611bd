using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{

    /// <summary>
    /// Interface that represents the public ProfileAttributesDialog events
    /// </summary>
    [Guid("662C468F-1904-4A27-8499-32E87574A6C9")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IProfileAttributesDialogEvents
    {
        /// <summary>
        /// Result of the profile selection.
        /// </summary>
        [DispId(1)]
        void ProfileSelectionResultEvent(object sender, IProfileSelectionEventArg arg);
    }
}
