using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Adds only the ShowSaveDialog event. The SaveAs events live on IDocumentSaveDialogImpl.
    /// </summary>
    public interface IDocumentSaveDialogImpl2 : IDocumentSaveDialog2
    {
        /// <summary>
        /// Raised when the user has completed the <see cref="ShowSaveDialog"/> operations, <see cref="SaveresultEvent"/> will not be raised
        /// </summary>
        event SaveResultEventHandler ShowSaveDialogResultEvent;
    }
}
