/*
 * Holds the Outlook add-in's shared state and wires it up when Outlook starts. Startup creates the
 * forms manager, hooks the application, explorer and inspector events, runs the new-explorer
 * handler for windows already open, and starts watching the Application event log. It then checks
 * the folders for e-mails to file before marking the add-in initialized. AddSubscription queues an
 * e-mail's entry id per sent folder, hooking that folder's ItemAdd once under a semaphore.
 * Shutdown unhooks the session event, disposes the followed explorers and empties the static
 * collections.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Core;
using Microsoft.Win32;
using ObroVik.OL;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.OutlookAddIn.InspectorWrappers;
using ZentaNor.Client.OutlookAddIn.Interfaces;
using ZentaNor.IoC.Interfaces;
using Exception = System.Exception;

namespace ZentaNor.Client.OutlookAddIn
{
    /// <summary>
    /// The state of the Outlook add-in's ThisAddIn and its start: the services its ribbon's container hands it, the panes of the
    /// forms manager, the explorers and inspectors it follows, and the sent-items folders it watches for e-mails to file.
    /// </summary>
    public sealed partial class ThisAddIn
    {
        private const string SHOULD_BE_SAVED_TO_ND_PROPERTY_NAME = "NdShouldBeSaved";
        private const string ND_ITEM_ID_PROPERTY_NAME = "NdItemId";
        private const string TREAT_AS_OUTGOING_PROPRTY_NAME = "NdTreatAsOutgoing";
        /// <summary>
        /// Outlook DASL filter matching items whose NdShouldBeSaved user property equals 1.
        /// </summary>
        private const string ND_SHOULD_BE_SAVED_EMAILS_FILTER =
            "@SQL=\"http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/" + SHOULD_BE_SAVED_TO_ND_PROPERTY_NAME + "\" = 1";
        /// <summary>
        /// {0} takes the major Office version; with 16 the path becomes
        /// "Software\Microsoft\Office\16.0\Common\Toolbars\Outlook".
        /// </summary>
        internal const string PreferencesRegistryPath = @"Software\Microsoft\Office\{0}.0\Common\Toolbars\Outlook";
        internal const string EnableSingleLineRibbonRegProperty = "EnableSingleLineRibbon";

        private static readonly List<OutlookExplorer> windows = new List<OutlookExplorer>();
        /// <summary>
        /// Created with a count of 1 and a maximum of 1, so at most one caller holds it at a time.
        /// </summary>
        private static readonly SemaphoreSlim windowsSemaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Keyed by Guid; emptied at shutdown together with the explorer list.
        /// </summary>
        private static readonly Dictionary<Guid, IInspectorWrapper> inspectorWrappers = new Dictionary<Guid, IInspectorWrapper>();
        private static Ribbon ribbon;

        // The ribbon this add-in made (at Initialize), handed to Office when it asks for it.
        private IRibbonExtensibility ribbonExtensibility;

        /// <summary>
        /// Holds one entry per folder entry id; AddSubscription reuses an existing entry rather
        /// than adding a second.
        /// </summary>
        private readonly List<SubscriptionInfo> subscriptions = new List<SubscriptionInfo>();
        private readonly SemaphoreSlim subscriptionsSemaphore = new SemaphoreSlim(1, 1);

        // Held for the add-in's lifetime so the events hooked on them keep firing.
        private Microsoft.Office.Interop.Outlook.Explorers explorersCollection;
        private Microsoft.Office.Interop.Outlook.Inspectors inspectorsCollection;

        private bool initializeUpdateViewHandlersOnNewWindow;
        /// <summary>
        /// Set only as the last step of startup, after every hook and the folder check.
        /// </summary>
        private bool isAddInInitialized;
        private int majorOfficeVersion;

        public static Microsoft.Office.Core.IRibbonUI RibbonUI { get; set; }

        public Microsoft.Office.Tools.CustomTaskPaneCollection CustomTaskPanes { get; private set; }

        internal ADXOlFormsManager FormsManager { get; private set; }

        internal ADXOlFormsCollectionItem NavigationTreePanelItem { get; private set; }

        internal ADXOlFormsCollectionItem DocumentListPanelItem { get; private set; }

        internal ADXOlFormsCollectionItem DocumentPreviewPanelItem { get; private set; }

        public IDialogFactory DialogFactory { get; private set; }

        public IMarshalWrapper MarshalWrapper { get; private set; }

        public IEmailHelper EmailHelper { get; private set; }

        public IEventStream GlobalEvents { get; private set; }

        public IOutlookDataHelper OutlookDataHelper { get; private set; }

        public IOfflineModeManager OfflineModeManager { get; private set; }

        public IExceptionLogger ExceptionLogger { get; private set; }

        public IInjectionContainer Container { get; private set; }

        public IOutlookPanelsStateChecker OutlookPanelsStateChecker { get; private set; }

        public INdFileExplorerAdapter NdFileExplorerAdapter { get; private set; }

        public IAddinUtilities AddinUtilities { get; private set; }

        public IOutlookSettingsAdapter OutlookSettingsAdapter { get; private set; }

        public IEmailAddressValidationHelper EmailAddressValidationHelper { get; private set; }

        public IWebBrowserHelper WebBrowserHelper { get; private set; }

        public IRegistryAdapter RegistryAdapter { get; private set; }

        private void InternalStartup()
        {
            Startup += ThisAddIn_Startup;
            Shutdown += ThisAddIn_Shutdown;
        }

        /// <summary>
        /// Outlook has started: the panes of the forms manager, the explorers and inspectors followed from now on, the e-mails
        /// sent with "Send and File" that are to be filed, and Outlook's boot time from the event log.
        /// </summary>
        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            outlookApplication = Application;
            // The cast yields the major version number that fills the registry path above.
            majorOfficeVersion = (int)OfficeVersion;

            FormsManager = new ADXOlFormsManager();
            // Subscribed before Initialize runs, so an OnInitialize raised during that call still
            // reaches the handler.
            FormsManager.OnInitialize += FormsManager_OnInitialize;
            FormsManager.Initialize(this);

            // The cast to the events interface exposes the Quit event, whose name clashes with the
            // Quit method on Application.
            var applicationEvents = (ApplicationEvents_11_Event)Application;
            applicationEvents.ItemSend += Outlook_ItemSend;
            applicationEvents.Quit += AppEvents_OnQuit;
            explorersCollection = Application.Explorers;
            explorersCollection.NewExplorer += OnExplorersNewExplorer;
            inspectorsCollection = Application.Inspectors;
            inspectorsCollection.NewInspector += OnInspectorCreated;
            // Explorers already open at startup raise no NewExplorer, so each is passed through
            // the same handler by hand.
            foreach (Explorer explorer in Application.Explorers)
            {
                OnExplorersNewExplorer(explorer);
            }

            SystemEvents.SessionEnding += SystemEvents_OnSessionEnding;
            ExceptionLogger.Process(() =>
            {
                EventLog = new EventLog("Application");
                EventLog.EntryWritten += EventLogEntryWritten;
                // Enabled only after EntryWritten is attached; entries are reported only while
                // this is true.
                EventLog.EnableRaisingEvents = true;
            });

            CheckFoldersForFilingEmails();
            isAddInInitialized = true;
        }

        /// <summary>
        /// Unhooks the static SystemEvents event, since a static event keeps its subscriber
        /// reachable.
        /// </summary>
        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            SystemEvents.SessionEnding -= SystemEvents_OnSessionEnding;
            // Loops over a copy so the loop stays valid if a Dispose changes the list.
            foreach (var explorer in windows.ToList())
            {
                explorer.Dispose();
            }

            windows.Clear();
            inspectorWrappers.Clear();
        }

        /// <summary>Files the e-mail with the given entry id when it arrives in the folder (Outlook's sent items).</summary>
        private void AddSubscription(MAPIFolder folder, string itemEntryId)
        {
            // Released in finally; if reading EntryID or hooking the event throws, later callers
            // would otherwise block forever.
            subscriptionsSemaphore.Wait();
            try
            {
                var folderEntryId = folder.EntryID;
                // Two e-mails sent to the same folder share one entry: the first creates it and
                // hooks ItemAdd, the second only adds its entry id.
                var info = subscriptions.FirstOrDefault(subscription => subscription.FolderEntryId == folderEntryId);
                if (info == null)
                {
                    // The Items object is kept in the entry so the collection the handler is
                    // hooked on stays referenced.
                    info = new SubscriptionInfo { FolderEntryId = folderEntryId, Items = folder.Items };
                    info.ItemAddHandler = TrySaveEmail;
                    // ItemAdd is hooked through the events interface with TrySaveEmail as the
                    // handler.
                    new ComAwareEventInfo(typeof(ItemsEvents_Event), "ItemAdd").AddEventHandler(info.Items, info.ItemAddHandler);
                    subscriptions.Add(info);
                }

                info.EntriesIdsToProcess.Add(itemEntryId);
            }
            finally
            {
                subscriptionsSemaphore.Release();
            }
        }

        /// <summary>
        /// Per-folder subscription: the folder's Items, the handler hooked on it, and the entry ids
        /// waiting to be filed.
        /// </summary>
        private class SubscriptionInfo
        {
            public string FolderEntryId { get; set; }

            public Items Items { get; set; }

            public ItemsEvents_ItemAddEventHandler ItemAddHandler { get; set; }

            /// <summary>
            /// Only appended to here; ids are not removed in this code.
            /// </summary>
            public List<string> EntriesIdsToProcess { get; } = new List<string>();
        }
    }

    internal sealed partial class Globals
    {
        /// <summary>
        /// The private constructor leaves the class usable only through its static properties.
        /// </summary>
        private Globals()
        {
        }

        internal static ThisAddIn ThisAddIn { get; set; }

        internal static Microsoft.Office.Tools.Outlook.Factory Factory { get; set; }
    }
}
