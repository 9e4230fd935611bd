namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Encapsulates informations about the IContainersDialog5 implementation. 
    /// </summary>
    public interface IContainersDialogImpl5 : IContainersDialog5
    {
        /// <summary>
        /// Occurs when the <see cref="IContainersDialog5.ShowExtendedContainerSelectionDialog3"/> method is called.
        /// </summary>
        event ExtendedContainerSelectionResultEventHandler ExtendedContainerSelection3ResultEvent;
    }
}
