using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Adds the managed events that the dispatch interface IDocumentSaveDialog does not declare.
    /// </summary>
    public interface IDocumentSaveDialogImpl: IDocumentSaveDialog
    {
        /// <summary>
        /// Raised when the user has completed the save functionality
        /// </summary>
        event SaveResultEventHandler SaveAsResultEvent;

        /// <summary>
        /// Raised when the user has selected the location to save a file
        /// </summary>
        event SaveTargetSelectedEventHandler SaveTargetSelectedEvent;
    }
}
