using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Adds the managed events for the sub-versioning dialog. Both result events carry
    /// sub-versioning handlers, and target selection reuses SaveTargetSelectedEventHandler.
    /// </summary>
    public interface IDocumentSaveDialogWithSubVersioningImpl : IDocumentSaveDialogWithSubVersioning
    {
        /// <summary>
        /// Raised when the user has completed the save functionality
        /// </summary>
        event SaveWithSubVersioningResultEventHandler SaveAsResultEvent;

        /// <summary>
        /// Raised when the user has selected the location to be saved into
        /// </summary>
        event SaveTargetSelectedEventHandler SaveTargetSelectedEvent;

        /// <summary>
        /// Raised when the user has completed the <see cref="ShowSaveDialog"/> operations, <see cref="SaveresultEvent"/> will not be raised
        /// </summary>
        event SaveWithSubVersioningResultEventHandler ShowSaveDialogResultEvent;
    }
}
