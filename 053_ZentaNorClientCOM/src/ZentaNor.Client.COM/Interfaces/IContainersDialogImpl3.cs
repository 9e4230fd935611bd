namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Encapsulates informations about the IContainersDialog3 implementation. 
    /// </summary>
    public interface IContainersDialogImpl3 : IContainersDialog3
    {
        /// <summary>
        /// Occurs when the <see cref="IContainersDialog3.ShowMultipleSelectionDialog"/> method is called.
        /// </summary>
        event MultipleSelectionDialogEventHandler MultipleSelectionDialogResultEvent;

        /// <summary>
        /// Occurs when the <see cref="IContainersDialog3.ValidateContainersForSaving"/> method is called.
        /// </summary>
        event ValidateContainersForSavingEventHandler ValidateContainersForSavingResultEvent;
    }
}
