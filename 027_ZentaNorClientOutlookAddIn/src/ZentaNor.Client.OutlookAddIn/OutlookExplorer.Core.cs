/*
 * Follows one Outlook explorer window. The constructor stores its collaborators, resolves the
 * remaining helpers from the add-in's container, subscribes to the explorer's events and
 * subclasses its native window. AddUpdateViewHandlers adds folder and view switch handling later,
 * when it is called. ExplorerWindowClose undoes every subscription and then raises this object's
 * Close event. The explorerEvents field and the areUpdateViewHandlersAdded flag are shared by
 * these methods, so that closing removes exactly the handlers that were added.
 */
using System;
using Microsoft.Office.Interop.Outlook;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.OutlookAddIn.InspectorWrappers;
using ZentaNor.Client.OutlookAddIn.Interfaces;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels;

namespace ZentaNor.Client.OutlookAddIn
{
    /// <summary>
    /// An Outlook explorer window as the add-in follows it (ThisAddIn makes one for each explorer): the construction and the
    /// explorer's events that the first-commit piece of this class handles (activation, selection, inline responses, folder and
    /// view switches, closing).
    /// </summary>
    public partial class OutlookExplorer
    {
        private readonly OutlookAddIn outlookAddIn;
        private readonly ExplorerEvents_10_Event explorerEvents;
        /// <summary>
        /// Set once FolderSwitch and ViewSwitch carry UpdateFolderView. It stops a second call from
        /// attaching the handler twice, which would run UpdateFolderView twice for each switch. It
        /// also tells ExplorerWindowClose whether there is anything to remove.
        /// </summary>
        private bool areUpdateViewHandlersAdded;

        public OutlookExplorer(
            Explorer explorer,
            IEventStream globalEvents,
            IExceptionLogger exceptionLogger,
            IMarshalWrapper marshalWrapper,
            INdFileExplorerAdapter ndFileExplorerAdapter,
            OutlookAddIn outlookAddIn,
            OutlookRepositoryBrowserViewModel outlookRepositoryBrowserViewModel,
            IWebBrowserHelper webBrowserHelper)
        {
            explorerWindow = explorer;
            this.globalEvents = globalEvents;
            this.exceptionLogger = exceptionLogger;
            this.marshalWrapper = marshalWrapper;
            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
            this.outlookAddIn = outlookAddIn;
            this.outlookRepositoryBrowserViewModel = outlookRepositoryBrowserViewModel;
            this.webBrowserHelper = webBrowserHelper;

            // The helpers the explorer's drops and inline responses use, from the add-in's container.
            emailAttachmentsRegistrationHelper = outlookAddIn.Container.Resolve<IEmailAttachmentsRegistrationHelper>();
            emailHelper = outlookAddIn.Container.Resolve<IEmailHelper>();
            echoingServiceAdapter = outlookAddIn.Adapter;
            sendAndFileRegistrationHelper = outlookAddIn.Container.Resolve<ISendAndFileRegistrationHelper>();
            outlookDataHelper = outlookAddIn.Container.Resolve<IOutlookDataHelper>();
            emailAddressValidationHelper = outlookAddIn.Container.Resolve<IEmailAddressValidationHelper>();

            ResourcesToRelease = new ResourceContainer();

            // The `as` cast gives null when the COM object does not expose the event interface. In
            // that case no explorer event is hooked here or in AddUpdateViewHandlers, and closing
            // has nothing to remove.
            explorerEvents = explorer as ExplorerEvents_10_Event;
            if (explorerEvents != null)
            {
                explorerEvents.Activate += OutlookExplorerWindowActivate;
                explorerEvents.SelectionChange += ExplorerWindowSelectionChange;
                explorerEvents.AttachmentSelectionChange += ExplorerWindowAttachmentSelectionChange;
                explorerEvents.InlineResponse += OutlookExplorerInlineResponse;
                explorerEvents.InlineResponseClose += OutlookExplorerInlineResponseClose;
                explorerEvents.Close += ExplorerWindowClose;
            }

            SubclassExplorerWindow(explorer);
        }

        /// <summary>The folder view follows the explorer's folder and view switches from now on.</summary>
        public void AddUpdateViewHandlers()
        {
            // Both conditions must hold. A repeated call, or an explorer without events, adds
            // nothing.
            if (!areUpdateViewHandlersAdded && explorerEvents != null)
            {
                explorerEvents.FolderSwitch += UpdateFolderView;
                explorerEvents.ViewSwitch += UpdateFolderView;
                areUpdateViewHandlersAdded = true;
            }

            // Runs on every call, including repeated calls and calls where no handler could be
            // added.
            EnabledUpdateViewHandlers();
        }

        private void ExplorerWindowClose()
        {
            if (explorerEvents != null)
            {
                explorerEvents.Activate -= OutlookExplorerWindowActivate;
                explorerEvents.SelectionChange -= ExplorerWindowSelectionChange;
                explorerEvents.AttachmentSelectionChange -= ExplorerWindowAttachmentSelectionChange;
                explorerEvents.InlineResponse -= OutlookExplorerInlineResponse;
                explorerEvents.InlineResponseClose -= OutlookExplorerInlineResponseClose;
                // The Close handler removes itself as well, so after this point the COM event
                // object keeps no handler that points at this instance.
                explorerEvents.Close -= ExplorerWindowClose;
                // Folder and view handlers are removed only if AddUpdateViewHandlers attached
                // them.
                if (areUpdateViewHandlersAdded)
                {
                    explorerEvents.FolderSwitch -= UpdateFolderView;
                    explorerEvents.ViewSwitch -= UpdateFolderView;
                }
            }

            // Raised only after all unhooking is done, so subscribers get an explorer that no
            // longer reacts to Outlook's events. With no subscribers, `?.` skips the call.
            Close?.Invoke(this, EventArgs.Empty);
        }

        // The explorer's window is subclassed so that SubClassProc can shut the web browser down when Outlook goes offline.
        private void SubclassExplorerWindow(Explorer explorer)
        {
            explorerWindowHandle = new OutlookWin32Window(explorer).Handle;
            // Keeping the delegate in a field keeps it reachable for as long as the native window
            // may call it. A function pointer obtained from a delegate does not by itself keep
            // that delegate alive.
            proc = SubClassProc;
            procPtr = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(proc);
            // The subclass id is this object's hash code widened to a pointer. The window's
            // subclass is identified by this id together with the procedure.
            uIdSubclass = new IntPtr(GetHashCode());
            SubclassingNativeMethods.SetWindowSubclass(explorerWindowHandle, proc, uIdSubclass, IntPtr.Zero);
        }
    }
}
