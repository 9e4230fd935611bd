using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Describes events that can be raised by the <see cref="IContainersDialog3"/> interface.
    /// </summary>
    [ComVisible(true)]
    [Guid("A18141E4-3964-4F19-B260-5FF21477F9B4")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IContainersDialogEvents3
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

        /// <summary>
        /// Occurs after the selection of locations dialog are closed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="arg">Event information about the result of the adding a favorite workspace dialog. For more information see <see cref="IMultipleSelectionDialogEventsArg"/>.</param>
        [DispId(4)]
        void MultipleSelectionDialogResultEvent(object sender, IMultipleSelectionDialogEventsArg arg);

        /// <summary>
        /// Occurs after the saving selection of locations dialog pushes Ok option and the container has been selected.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="arg">Event information about the result of the adding a favorite workspace dialog. For more information see <see cref="IValidateContainersForSavingResultEventArg"/>.</param>
        [DispId(5)]
        void ValidateContainersForSavingResultEvent(object sender, IValidateContainersForSavingResultEventArg arg);
    }
}
