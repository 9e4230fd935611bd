namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Encapsulates informations about the IContainersDialog6 implementation. 
    /// </summary>
    public interface IContainersDialogImpl6 : IContainersDialog6
    {
        /// <summary>
        /// Occurs when the <see cref="IContainersDialog6.ShowExtendedContainerSelectionDialog4"/> method is called.
        /// </summary>
        event ExtendedContainerSelectionResultEventHandler ExtendedContainerSelection4ResultEvent;
    }
}
