using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Describes events that can be raised by the <see cref="IContainersDialog"/> interface.
    /// </summary>
    [ComVisible(true)]
    [Guid("4E4206C3-9D86-4224-9A21-15735B7A0D6E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IContainersDialogEvents
    {
        /// <summary>
        /// Occurs after the container selection dialog is closed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="arg">Event information about the container selection result. For more information see <see cref="IContainerSelectionResultEventArg"/>.</param>
        [DispId(1)]
        void ContainerSelectionResultEvent(object sender, IContainerSelectionResultEventArg arg);

        /// <summary>
        /// Occurs after the adding a favorite workspace dialog is closed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="arg">Event information about the result of the adding a favorite workspace dialog. For more information see <see cref="IAddFavoriteWorkspaceResultEventArg"/>.</param>
        [DispId(2)]
        void AddFavoriteWorkspaceResultEvent(object sender, IAddFavoriteWorkspaceResultEventArg arg);
    }
}
