using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using System;
using System.Linq;
using System.Runtime.Remoting.Messaging;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Managed counterpart of IDocumentOpenDialogWithAttachments. It uses IntPtr? parent handles
    /// and journaling attributes, and declares its three result events itself. Select and
    /// OpenReadOnlyPdf here take no doNotShowActivity, while the COM OpenReadOnlyPdf does, so that
    /// COM argument has no counterpart in this signature.
    /// </summary>
    public interface IDocumentOpenDialogWithAttachmentsProxy
    {
        /// <summary>
        /// Raised when the user has completed the open functionality
        /// </summary>
        event ProcessDocumentOrAttachmentEventHandler OpenResultEvent;

        /// <summary>
        /// Raised when the user has completed the select functionality
        /// </summary>
        event SelectDocumentOrAttachmentResultEventHandler SelectResultEvent;
        
        /// <summary>
        /// Raised when the user has completed the OpenReadOnlyPdf functionality
        /// </summary>
        event ProcessDocumentOrAttachmentEventHandler OpenReadOnlyPdfResultEvent;

        /// <summary>
        /// The authorization context is set on the instance, because none of the dialog methods
        /// below take one.
        /// </summary>
        void SetAuthorizationContext(IAuthorizationContext context);

        /// <summary>
        /// Shared polling result for Open and OpenAsReadonly when raiseEvent is false or
        /// multi-selection was allowed. Per the Select docs, multi-selection results of Select are
        /// read here as well, regardless of raiseEvent. Each entry may be a document or an
        /// attachment.
        /// </summary>
        IOpenDocumentOrAttachmentResultsCollection CheckResult();

        /// <summary>
        /// Polling result of a single-selection Select called with raiseEvent false. It does not
        /// cover multi-selection, which goes through CheckResult.
        /// </summary>
        ISelectDocumentOrAttachmentResult CheckSelectResult();
        
        /// <summary>
        /// Polling result of OpenReadOnlyPdf, separate from CheckResult, so a read-only PDF open
        /// and a normal open report through different methods.
        /// </summary>
        IOpenDocumentOrAttachmentResultsCollection CheckOpenReadOnlyPdfResult();

        /// <summary>
        /// Synchronously opens the documents and attachments from the PDF Reader user interface.
        /// </summary>
        /// <param name="navigationPath">Initial browse path delimited by "|", e.g. "MyProject|MyFolder|S", to open "secondary" side of My Documents cabinet</param>
        /// <param name="fileTypes">Extensions filter, e.g. ".doc .pdf", to be applied to the browse view</param>
        /// <param name="showBrowseLocal">Whether to display a link to local folder</param>
        /// <param name="allowMultiSelection">Whether to bring up the UI associated with allowing multiple 
        /// documents and attachments selection, the results should be retrieved using CheckResult method</param>
        /// <param name="parentWindowHandle">Hanle of the parent window for modal bock until user exit PDF Reader</param>
        /// <param name="raiseEvent">If true the OpenResultEvent event will be raised on success, if false CheckResult can be used to check the status</param>
        /// <param name="doNotShowActivity">If true the user won't see the ZentaNor' screen capturing the ongoing activity</param>
        [JournalMethod]
        void Open(string navigationPath = null, [JournalParameter(Name = "file types")]string fileTypes = null, bool showBrowseLocal = false,
            [JournalParameter(Name = "multi select")]bool allowMultiSelection = false, [JournalParameter(Name = "parent window")]IntPtr? parentWindowHandle = null, bool raiseEvent = true, bool doNotShowActivity = false);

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
        void OpenAsReadonly(string navigationPath = null, string dialogTitle = null, [JournalParameter(Name = "file types")]string fileTypes = null, bool showBrowseLocal = false,
            [JournalParameter(Name = "multi select")]bool allowMultiSelection = false, [JournalParameter(Name = "parent window")]IntPtr? parentWindowHandle = null, bool raiseEvent = true, bool doNotShowActivity = false);

        /// <summary>
        /// Synchronously selects a single document or attachment from the PDF Reader user interface.
        /// </summary>
        /// <param name="dialogTitle">Title to appear at the top of the PDF's Reader user interface</param>
        /// <param name="selectButtonCaption">Text to be used on the "Select" button in the PDF's Reader user interface</param>
        /// <param name="fileTypes">Extensions filter, e.g. ".doc .pdf", to be applied to the browse view</param>
        /// <param name="allowMultiSelection">Whether to allow to select multiple documents or attachments, if true then the <see cref="CheckResult()"/> method shohlud be used rgardless of the <paramref name="raiseEvent"/></param>
        /// <param name="parentWindowHandle">Hanle of the parent window for modal bock until user exit PDF Reader</param>
        /// <param name="raiseEvent">If true the SelectReselt will be raised on success, if false CheckSelectResult can be used to check the status. Applies when <paramref name="allowMultiSelection"/> is false.</param>
        [JournalMethod]
        void Select(string dialogTitle, string selectButtonCaption, [JournalParameter(Name = "file types")]string fileTypes, 
            [JournalParameter(Name = "multi select")]bool allowMultiSelection = false, [JournalParameter(Name = "parent window")]IntPtr? parentWindowHandle = null, bool raiseEvent = true);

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
        [JournalMethod]
        void OpenReadOnlyPdf(string navigationPath = null, string dialogTitle = null, [JournalParameter(Name = "file types")]string fileTypes = null, bool showBrowseLocal = false,
            [JournalParameter(Name = "multi select")] bool allowMultiSelection = false, [JournalParameter(Name = "parent window")] IntPtr? parentWindowHandle = null, bool raiseEvent = true);
    }
}
