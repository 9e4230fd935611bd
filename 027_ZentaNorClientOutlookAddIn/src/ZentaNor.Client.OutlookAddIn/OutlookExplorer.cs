/*
 * Connects one Outlook explorer window to the add-in's repository browser. It binds the document
 * list, navigation tree and preview panels to a shared OutlookRepositoryBrowserViewModel, reacts
 * to explorer events such as selection changes and inline replies, and files items dropped onto
 * repository locations. Each Initialize*Panel method binds a panel and subscribes to view-model or
 * global event streams, tying each subscription to this object with DisposeWith. Explorer events
 * become messages pushed on globalEvents, and the entryId field remembers the last reported item
 * so repeats are not sent again. A native subclass procedure watches window messages to shut down
 * the web browser helper, and Dispose releases resources, the view model, any attachments
 * container and that subclass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using ObroVik.OL;
using Microsoft.Office.Interop.Outlook;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Models.Messages;
using ZentaNor.Client.OutlookAddIn.Interfaces;
using ZentaNor.Client.OutlookAddIn.Messages;
using ZentaNor.Client.OutlookAddIn.OutlookPanels;
using ZentaNor.Client.OutlookAddIn.Properties;
using ZentaNor.Client.Presentation;
using ZentaNor.Client.Presentation.Infrastructure;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels;
using ReactiveUI;
using Application = Microsoft.Office.Interop.Outlook.Application;
using Exception = System.Exception;
using MessageBox = System.Windows.Forms.MessageBox;
using LoginMessage = ZentaNor.Client.Common.Contracts.Models.Messages.LoginMessage;
using RetainProfileAttributeMode = ZentaNor.Client.Common.Contracts.Infrastructure.RetainProfileAttributeMode;

namespace ZentaNor.Client.OutlookAddIn
{
    public partial class OutlookExplorer : IHierarchicalDisposable
    {
        private const string OUTLOOK_EMAIL_DATA_FORMAT_KEY = "RenPrivateMessages";

        private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
        private readonly IWebBrowserHelper webBrowserHelper;
        private readonly IEmailAttachmentsRegistrationHelper emailAttachmentsRegistrationHelper;
        private readonly IEmailHelper emailHelper;
        private readonly IEchoingServiceAdapter echoingServiceAdapter;
        private readonly ISendAndFileRegistrationHelper sendAndFileRegistrationHelper;
        private readonly IOutlookDataHelper outlookDataHelper;
        private readonly IEmailAddressValidationHelper emailAddressValidationHelper;

        private Explorer explorerWindow;
        private IEventStream globalEvents;
        private IExceptionLogger exceptionLogger;
        private IMarshalWrapper marshalWrapper;
        private IntPtr explorerWindowHandle;
        private OutlookRepositoryBrowserViewModel outlookRepositoryBrowserViewModel;
        private NavigationTreePanel navigationTreePanel;
        private DocumentListPanel documentListPanel;
        private DocumentPreviewPanel documentPreviewPanel;
        /// <summary>
        /// Starts false, so UpdateFolderView pushes nothing until EnabledUpdateViewHandlers is
        /// called.
        /// </summary>
        private bool isUpdateViewHandlersEnabled;
        /// <summary>
        /// EntryID of the item last reported by ExplorerWindowSelectionChange, where an empty
        /// string means nothing was selected; it starts null, so the first selection event always
        /// pushes a message, even with nothing selected.
        /// </summary>
        private string entryId;
        /// <summary>
        /// Set by the preview panel's Activated and Deactivate handlers; a selection change resets
        /// the preview only while this is true.
        /// </summary>
        private bool isDocumentPreviewPanelActive;
        /// <summary>
        /// Kept with procPtr so the managed delegate stays reachable while native code can call it
        /// through procPtr; procPtr and uIdSubclass are the values Dispose passes to
        /// RemoveWindowSubclass.
        /// </summary>
        private SubclassingNativeMethods.Win32SubClassProc proc;
        private IntPtr procPtr;
        private IntPtr uIdSubclass;

        public event EventHandler Close;

        /// <summary>
        /// Native subclass callback for the explorer window. It acts on only one combination:
        /// message 0x320, with the low 32 bits of wParam equal to one of the two listed values and
        /// lParam equal to 1, which shuts down the web browser helper. Every message, matched or
        /// not, is then passed to DefSubclassProc so default handling continues.
        /// </summary>
        public int SubClassProc(
            IntPtr hWnd, IntPtr Msg, IntPtr wParam, IntPtr lParam, IntPtr uIdSubclass, IntPtr dwRefData)
        {
            if (Msg.ToInt32() == 0x320)
            {
                // The unchecked cast keeps only the low 32 bits, so the comparison gives the same
                // result in 32-bit and 64-bit processes even if wParam is sign-extended.
                if (unchecked((uint)wParam.ToInt64()) == 0xE3006FC7 || unchecked((uint)wParam.ToInt64()) == 0xE3006FC4)
                {
                    if (lParam.ToInt32() == 1)
                    {
                        webBrowserHelper?.Shutdown();
                    }
                }
            }

            return SubclassingNativeMethods.DefSubclassProc(hWnd, Msg, wParam, lParam);
        }

        /// <summary>
        /// Reloads recent documents on activation only while an inline reply is open, that is,
        /// while AttachmentsContainer is set.
        /// </summary>
        private void OutlookExplorerWindowActivate()
        {
            if (AttachmentsContainer != null)
            {
                globalEvents.Push(new ReloadRecentDocumentsMessage());
            }
        }

        /// <summary>
        /// Runs when the inline reply closes. Pending attachment work is cancelled before the
        /// container is disposed, and the property is cleared so later activations no longer
        /// trigger reloads.
        /// </summary>
        private void OutlookExplorerInlineResponseClose()
        {
            if (AttachmentsContainer != null)
            {
                outlookAddIn.CancelAttachingFiles(AttachmentsContainer);
                AttachmentsContainer?.Dispose();
                AttachmentsContainer = null;
            }
        }

        private void OutlookExplorerInlineResponse(object item)
        {
            // Format "N" gives 32 hex digits with no hyphens. The email is registered for the send
            // prompt only if the id was stored on the item and prompting is turned on.
            var emailId = Guid.NewGuid().ToString("N");
            if (emailHelper.SetNdItemIdForNewEmail(item, emailId) && echoingServiceAdapter.GetPromptFileEmails())
            {
                sendAndFileRegistrationHelper.RegisterEmailForPrompt(emailId);
            }

            // The Word editor is passed as a delegate, so it is read from the explorer each time
            // the container asks for it instead of being captured now.
            AttachmentsContainer = new AttachmentsContainer(
                exceptionLogger,
                marshalWrapper,
                emailAttachmentsRegistrationHelper,
                new OutlookWin32Window(explorerWindow),
                explorerWindow.ActiveInlineResponse,
                () => { return explorerWindow.ActiveInlineResponseWordEditor; });
            globalEvents.Push(new ReloadRecentDocumentsMessage());
        }

        public void InitializeDocumentListPanel(DocumentListPanel documentListPanel)
        {
            // After a login, or when already logged in, the preview panel's standard pane is
            // shown. The lambda reads the documentPreviewPanel field when the message arrives, and
            // ShowStandardPane skips a null panel.
            globalEvents.Of<LoginMessage>().SubscribeUISafe(_ => ShowStandardPane(documentPreviewPanel), exceptionLogger).DisposeWith(this);
            globalEvents.Of<AlreadyLoggedInMessage>().SubscribeUISafe(_ => ShowStandardPane(documentPreviewPanel), exceptionLogger).DisposeWith(this);

            // The navigation tree's busy flag follows the quick-file process: it is set on start
            // and cleared on finish.
            globalEvents.Of<QuickFileProcessStartedMessage>()
                .SubscribeUISafe(_ => outlookRepositoryBrowserViewModel.IsNavigationTreePanelBusy = true, exceptionLogger).DisposeWith(this);
            globalEvents.Of<QuickFileProcessFinishedMessage>()
                .SubscribeUISafe(_ => outlookRepositoryBrowserViewModel.IsNavigationTreePanelBusy = false, exceptionLogger).DisposeWith(this);

            this.documentListPanel = documentListPanel;
            documentListPanel.InitializeDataContext(outlookRepositoryBrowserViewModel);

            // Activated fires only on later changes, so for a panel that is already active the
            // handler is called directly to enable navigation.
            if (documentListPanel.Active)
            {
                DocumentListPanelActivated(documentListPanel, EventArgs.Empty);
            }

            // Navigation in the list follows panel activation. Below, populating a non-null
            // directory while the list panel is inactive brings that panel forward.
            documentListPanel.Activated += DocumentListPanelActivated;
            documentListPanel.Deactivate += DocumentListPanelDeactivate;

            (from directory in outlookRepositoryBrowserViewModel.NavigationTreeViewModel.PopulateDirectoryCommand
                where directory != null && documentListPanel?.Active == false
                select directory)
            .SubscribeUISafe(_ => documentListPanel?.Activate(), exceptionLogger).DisposeWith(this);

            (from data in outlookRepositoryBrowserViewModel.DropToLocation
                let dropData = data as OutlookDropToLocationInfo
                where dropData != null
                select dropData).Select(data => Observable.Start(() =>
                {
                    // For each drop carrying OutlookDropToLocationInfo, Observable.Start computes
                    // the repository path on a scheduler. Switch keeps only the latest drop: if a
                    // second drop arrives before the first path is ready, the first is discarded.
                    // If the lookup throws, the drop still continues with Path unchanged.
                    try
                    {
                        data.Path = PathGeneratorHelper.GetCurrentElementLocation(data.LocationViewModel, ndFileExplorerAdapter);
                    }
                    catch (Exception)
                    {
                        return data;
                    }
                    return data;
                })).Switch().SubscribeUISafe(data =>
                {
                    // The last constructor argument is true only when a tree-view path exists.
                    var recentLocation = new RecentLocationStorageInfo(
                        data.Location.Id, data.Location.Identifier, data.Location.Name, (int)data.Location.ItemType,
                        data.Path, data.TreeViewPath, data.TreeViewPath != null);
                    if (data.IsMessagesDropObject)
                    {
                        var selectedItems = outlookAddIn.GetSelectedItemsAsOutlookDocuments(explorerWindow);
                        // A limit of 0 means there is no limit. Otherwise, with a limit of 50 for
                        // example, selecting 51 emails shows the limit message and files nothing.
                        if ((outlookAddIn.Adapter.GetOutlookEmailUploadLimit() != 0)
                            && (selectedItems.Count > outlookAddIn.Adapter.GetOutlookEmailUploadLimit()))
                        {
                            outlookAddIn.DialogFactory.ShowMessageBox(
                                string.Format(Resources.EmailLimitExceeded, outlookAddIn.Adapter.GetOutlookEmailUploadLimit()),
                                Resources.ZentaNorGroupName, System.Windows.MessageBoxButton.OK, 
                                System.Windows.MessageBoxImage.Asterisk,
                                System.Windows.MessageBoxResult.None);

                            return;
                        }

                        // Only selected items whose key implements IOutlookDocumentForSaving are
                        // tracked in the progress bar, but all selected items are passed to the
                        // filing process.
                        var selectedDocuments = selectedItems.Select(i => i.Key).OfType<IOutlookDocumentForSaving>().ToList();

                        // Each tracked document is paired with the same one-entry list that holds
                        // the target location id.
                        var locations = new List<string>{ recentLocation.StorageItemInfo.Id };
                        var itemsToTrack = new List<Tuple<string, List<string>>>(
                            selectedDocuments.Select(x => new Tuple<string, List<string>>(
                                x.DocumentIdentifier, locations)));

                        outlookRepositoryBrowserViewModel.HorizontalProgressBarViewModel.AddItems(itemsToTrack);

                        // The first callback resets the progress bar for all tracked items. The
                        // second removes the documents and locations it is given.
                        outlookAddIn.StartQuickFileProcess(
                            selectedItems, recentLocation, outlookAddIn.RetainProfileAttributesMode.Value, false, null,
                            () => { outlookRepositoryBrowserViewModel.HorizontalProgressBarViewModel.Reset(itemsToTrack); },
                            (selectedDocuments1, selectedLocationsFoFiling) => {
                                outlookRepositoryBrowserViewModel.HorizontalProgressBarViewModel.RemoveItems(selectedDocuments1, selectedLocationsFoFiling);
                            });
                    }
                    else
                    {
                        // Any drop that is not a set of messages is treated as attachment data and
                        // saved silently to the location.
                        var doc = new OutlookAttachmentDocument(emailHelper, marshalWrapper,
                            outlookDataHelper, emailAddressValidationHelper, data.DropData);
                        outlookAddIn.TrySaveAttachmentSilently(doc, recentLocation);
                    }
                },
                exceptionLogger).DisposeWith(this);

            // Loading starts only after all of the subscriptions above are in place.
            outlookRepositoryBrowserViewModel.StartLoading();
        }

        public void InitializeNavigationTreePanel(NavigationTreePanel navigationTreePanel)
        {
            // A null panel is ignored. The region state comes from the adapter; when the add-in,
            // the adapter or the stored state is missing, it is null and the panel keeps its
            // default.
            if (navigationTreePanel != null)
            {
                this.navigationTreePanel = navigationTreePanel;
                this.navigationTreePanel.InitializeDataContext(outlookRepositoryBrowserViewModel);
                var state = outlookAddIn?.Adapter?.GetOutlookNavigationPaneRegionState();
                if (state.HasValue)
                {
                    this.navigationTreePanel.RegionState = GetADXRegionState(state.Value);
                }
            }
        }

        private void ShowStandardPane(ADXOlForm pane)
        {
            // Panes are switched only after the add-in has finished initializing, and a null pane
            // is skipped.
            if (Globals.ThisAddIn.IsAddInInitialized())
            {
                pane?.ActivateStandardPane();
            }
        }

        public void InitializeDocumentPreviewPanel(DocumentPreviewPanel documentPreviewPanel)
        {
            this.documentPreviewPanel = documentPreviewPanel;
            documentPreviewPanel.InitializeDataContext(outlookRepositoryBrowserViewModel);

            documentPreviewPanel.Activated += DocumentPreviewPanelActivated;
            documentPreviewPanel.Deactivate += DocumentPreviewPanelDeactivate;
            // Closing the preview activates this panel's standard pane.
            outlookRepositoryBrowserViewModel.NdDocumentPreviewPanelViewModel.ClosePreviewCommand = ReactiveCommandHelper
                .CreateSyncCommand(_ => { this.documentPreviewPanel?.ActivateStandardPane(); })
                .DisposeWith(this);

            outlookRepositoryBrowserViewModel.NdItemsListViewModel.DocumentSelectedCommand
                .SubscribeUISafe(
                    obj =>
                    {
                        // The command's payload is boxed. The `as StorageItemType?` cast yields
                        // null for any other payload, so only documents open the preview panel.
                        if (obj as StorageItemType? == StorageItemType.Document)
                        {
                            this.documentPreviewPanel?.Activate();
                        }
                    }, exceptionLogger).DisposeWith(this);
        }

        private void DocumentPreviewPanelDeactivate(object sender, EventArgs e)
        {
            isDocumentPreviewPanelActive = false;
        }

        private void DocumentPreviewPanelActivated(object sender, EventArgs e)
        {
            isDocumentPreviewPanelActive = true;
        }

        private void DocumentListPanelActivated(object sender, EventArgs e)
        {
            outlookRepositoryBrowserViewModel.NdItemsListViewModel.IsNavigationEnabled = true;
        }

        private void DocumentListPanelDeactivate(object sender, EventArgs e)
        {
            outlookRepositoryBrowserViewModel.NdItemsListViewModel.IsNavigationEnabled = false;
        }

        public void DisableUpdateViewHandlers()
        {
            isUpdateViewHandlersEnabled = false;
        }

        public void EnabledUpdateViewHandlers()
        {
            isUpdateViewHandlersEnabled = true;
        }

        internal IntPtr ExplorerWindowHandle => explorerWindowHandle;

        internal Explorer Window => explorerWindow;

        public IResourceContainer ResourcesToRelease { get; }

        public IAttachmentsContainer AttachmentsContainer { get; private set; }

        /// <summary>
        /// Pushes a folder-view update only while handlers are enabled through
        /// EnabledUpdateViewHandlers.
        /// </summary>
        private void UpdateFolderView()
        {
            if (isUpdateViewHandlersEnabled)
            {
                globalEvents.Push(new UpdateOutlookFolderViewMessage { Explorer = this });
            }
        }

        private void ExplorerWindowSelectionChange()
        {
            // Outlook collections are 1-based, so Selection[1] is the first selected item. A
            // message is pushed only when its EntryID differs from the last one seen. With no
            // selection the id is empty and ForceClearSuggestedLocations is true.
            var entryId = string.Empty;
            Selection selection = null;

            dynamic item = null;
            try
            {
                selection = explorerWindow.Selection;
                var selected = selection.Count > 0;
                item = selected ? explorerWindow.Selection[1] : null;

                if (item != null)
                {
                    entryId = (string)item.EntryID;
                }

                if (!string.Equals(this.entryId, entryId))
                {
                    globalEvents.Push(new SelectedItemChangeMessage
                    {
                        Explorer = explorerWindow,
                        ForceClearSuggestedLocations = !selected
                    });

                    // If the preview panel was showing, it switches back to its standard pane for
                    // the new item.
                    if (isDocumentPreviewPanelActive)
                    {
                        documentPreviewPanel?.ActivateStandardPane();
                    }

                    this.entryId = entryId;
                }
            }
            catch (Exception exception)
            {
                // Failures are logged and not rethrown. If the failure comes before this.entryId
                // is updated, the old value stays and the next event compares against it.
                exceptionLogger.Log(exception, true);
            }
            finally
            {
                // COM references are released whether or not reading the selection failed.
                marshalWrapper.ReleaseComObject(item);
                marshalWrapper.ReleaseComObject(selection);
            }
        }

        private void ExplorerWindowAttachmentSelectionChange()
        {
            // Asks the add-in to invalidate the ribbon control with this id so its state is
            // queried again.
            Globals.ThisAddIn.InvalidateControl("ButtonSaveAttachmentToND");
        }

        /// <summary>
        /// Normal and Minimized map directly, and any other value falls back to StateNormal.
        /// </summary>
        private ADXRegionState GetADXRegionState(RegionStates state)
        {
            switch (state)
            {
                case RegionStates.Normal:
                    return ADXRegionState.StateNormal;
                case RegionStates.Minimized:
                    return ADXRegionState.StateMinimized;
            }
            return ADXRegionState.StateNormal;
        }

        public void Dispose()
        {
            // ResourcesToRelease is released first, then the view model and any attachments
            // container. The window subclass is removed last.
            ResourcesToRelease.Dispose();

            outlookRepositoryBrowserViewModel?.Dispose();
            AttachmentsContainer?.Dispose();

            // Win32 identifies a subclass by its callback and id together, so procPtr and
            // uIdSubclass must equal the values used when it was installed.
            SubclassingNativeMethods.RemoveWindowSubclass(explorerWindowHandle, procPtr, uIdSubclass);
        }

        public ISplunkEventsPublisher SplunkEventsPublisher { get => outlookAddIn.SplunkEventsPublisher; }
    }
}
