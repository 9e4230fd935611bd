using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Describes events that can be raised by the <see cref="IContainersDialog2"/> interface.
    /// </summary>
    [ComVisible(true)]
    [Guid("9F650286-0DF3-4C33-97E6-BCC99CA7EC79")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IContainersDialogEvents2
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

        /// <summary>
        /// Occurs after the ExtendedContainerSelection dialog is closed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="arg">Event information about the result of the ExtendedContainerSelection dialog. For more information see <see cref="IExtendedContainerSelectionResultEventArg"/>.</param>
        [DispId(3)]
        void ExtendedContainerSelectionResultEvent(object sender, IExtendedContainerSelectionResultEventArg arg);
    }
}
