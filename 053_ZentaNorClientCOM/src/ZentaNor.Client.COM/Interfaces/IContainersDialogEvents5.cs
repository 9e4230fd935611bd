using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Describes events that can be raised by the <see cref="IContainersDialog5"/> interface.
    /// </summary>
    [ComVisible(true)]
    [Guid("A36D2BFA-86B2-487C-9029-C2D6EAA615DB")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IContainersDialogEvents5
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
        /// Occurs after the ExtendedContainerSelect dialog is closed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="arg">Event information about the result of the ExtendedContainerSelect dialog. For more information see <see cref="IExtendedContainerSelectionResultEventArg"/>.</param>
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

        /// <summary>
        /// Occurs after the ExtendedContainerSelect dialog 2 is closed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="arg">Event information about the result of the ExtendedContainerSelect dialog. For more information see <see cref="IExtendedContainerSelectionResultEventArg"/>.</param>
        [DispId(6)]
        void ExtendedContainerSelection2ResultEvent(object sender, IExtendedContainerSelectionResultEventArg arg);

        /// <summary>
        /// Occurs after the selection of locations dialog are closed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="arg">Event information about the result of the adding a favorite workspace dialog. For more information see <see cref="IMultipleSelectionDialogEventsArg"/>.</param>
        [DispId(7)]
        void MultipleSelectionDialog2ResultEvent(object sender, IMultipleSelectionDialogEventsArg arg);


        /// <summary>
        /// Occurs after the ExtendedContainerSelect dialog 3 is closed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="arg">Event information about the result of the ExtendedContainerSelect dialog. For more information see <see cref="IExtendedContainerSelectionResultEventArg"/>.</param>
        [DispId(8)]
        void ExtendedContainerSelection3ResultEvent(object sender, IExtendedContainerSelectionResultEventArg arg);
    }
}
