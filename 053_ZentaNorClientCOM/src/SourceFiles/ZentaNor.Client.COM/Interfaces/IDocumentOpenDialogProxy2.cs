using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using System;
using System.Linq;
using System.Runtime.Remoting.Messaging;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Read-only PDF opening has its own event and result method here, distinct from
    /// OpenResultEvent and CheckResult on IDocumentOpenDialogProxy.
    /// </summary>
    public interface IDocumentOpenDialogProxy2
    {
        /// <summary>
        /// Raised when the user has completed the OpenReadOnlyPdf functionality
        /// </summary>
        event ProcessDocumentEventHandler OpenReadOnlyPdfResultEvent;

        /// <summary>
        /// An instance used only through this interface still needs its own authorization context
        /// set here.
        /// </summary>
        void SetAuthorizationContext(IAuthorizationContext context);

        /// <summary>
        /// Polling counterpart of OpenReadOnlyPdfResultEvent, used when raiseEvent is false. On
        /// this interface it is the result method that the OpenReadOnlyPdf parameter docs refer to
        /// as CheckResult.
        /// </summary>
        IOpenResultsCollection CheckOpenReadOnlyPdfResult();

        /// <summary>
        /// Synchronously opens the documents and attachments, in the Preview Reader view, from the PDF Reader user interface.
        /// </summary>
        /// <param name="navigationPath">Initial browse path delimited by "|", e.g. "MyProject|MyFolder|S", to open "secondary" side of My Documents cabinet</param>
        /// <param name="dialogTitle">An optional text to be displayes at the top of the Preview Reader view</param>
        /// <param name="fileTypes">Extensions filter, e.g. ".doc .pdf", to be applied to the browse view</param>
        /// <param name="showBrowseLocal">Whether to display a link to local folder</param>
        /// <param name="allowMultiSelection">Whether to bring up the UI associated with allowing multiple 
        /// documents and attachments selection, the results should be retrieved using CheckResult method</param>
        /// <param name="parentWindowHandle">Hanle of the parent window for modal bock until user exit PDF Reader</param>
        /// <param name="raiseEvent">If true the OpenResultEvent event will be raised on success, if false CheckResult can be used to check the status</param>
        /// <param name="doNotShowActivity">If true the user won't see the ZentaNor' screen capturing the ongoing activity</param>
        [JournalMethod]
        void OpenReadOnlyPdf(string navigationPath = null, string dialogTitle = null, [JournalParameter(Name = "file types")]string fileTypes = null, bool showBrowseLocal = false,
            [JournalParameter(Name = "multi select")]bool allowMultiSelection = false, [JournalParameter(Name = "parent window")]IntPtr? parentWindowHandle = null, bool raiseEvent = true, bool doNotShowActivity = false);
    }
}
