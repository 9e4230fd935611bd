namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Encapsulates informations about the IContainersDialog4 implementation. 
    /// </summary>
    public interface IContainersDialogImpl4 : IContainersDialog4
    {
        /// <summary>
        /// Occurs when the <see cref="IContainersDialog4.ShowMultipleSelectionDialog2"/> method is called.
        /// </summary>
        event MultipleSelectionDialogEventHandler MultipleSelectionDialog2ResultEvent;

        /// <summary>
        /// Occurs when the <see cref="IContainersDialog4.ShowExtendedContainerSelectionDialog2"/> method is called.
        /// </summary>
        event ExtendedContainerSelectionResultEventHandler ExtendedContainerSelection2ResultEvent;
    }
}
