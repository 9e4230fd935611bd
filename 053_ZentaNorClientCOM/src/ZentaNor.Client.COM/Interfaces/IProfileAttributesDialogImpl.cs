namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Interface that represents the private ProfileAttributesDialog methods and events
    /// </summary>
    public interface IProfileAttributesDialogImpl : IProfileAttributesDialog
    {
        /// <summary>
        /// Occurs after dialog result is available.
        /// </summary>
        event ProfileSelectionResultEventHandler ProfileSelectionResultEvent;
    }
}
