namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Encapsulates informations about the IContainersDialog2 implementation. 
    /// </summary>
    public interface IContainersDialogImpl2 : IContainersDialog2
    {
        /// <summary>
        /// Occurs when the <see cref="IContainersDialog2.ShowExtendedContainerSelectionDialog"/> method is called.
        /// </summary>
        event ExtendedContainerSelectionResultEventHandler ExtendedContainerSelectionResultEvent;
    }
}
