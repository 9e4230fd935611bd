namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Encapsulates informations about the IContainersDialog implementation. 
    /// </summary>
    public interface IContainersDialogImpl : IContainersDialog
    {
        /// <summary>
        /// Occurs when the container selection dialog is closed.
        /// </summary>
        event ContainerSelectionResultEventHandler ContainerSelectionResultEvent;
        /// <summary>
        /// Occurs when the add favorite workspace dialog is closed.
        /// </summary>
        event AddFavoriteWorkspaceResultEventHandler AddFavoriteWorkspaceResultEvent;
    }
}
