namespace ZentaNor.Client.OutlookAddIn
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Reactive.Concurrency;
    using System.Threading.Tasks;

    using ObroVik.OL;

    using DecoratorAddin.Attributes;

    using global::ZentaNor.Client.AddIn;
    using global::ZentaNor.Client.Common.Contracts.Enums;
    using global::ZentaNor.Client.Common.Contracts.Infrastructure;
    using global::ZentaNor.Client.Common.Contracts.Interfaces;
    using global::ZentaNor.Client.Common.Contracts.Models;
    using global::ZentaNor.Client.Common.Contracts.Models.Messages;
    using global::ZentaNor.Client.Common.Contracts.Models.Splunk;
    using global::ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
    using global::ZentaNor.Client.Common.Converters;
    using global::ZentaNor.Client.Common.Helpers;
    using global::ZentaNor.Client.OutlookAddIn.InspectorWrappers;
    using global::ZentaNor.Client.OutlookAddIn.Interfaces;
    using global::ZentaNor.Client.OutlookAddIn.Messages;
    using global::ZentaNor.Client.OutlookAddIn.OutlookPanels;
    using global::ZentaNor.Client.Presentation.Infrastructure;
    using global::ZentaNor.Client.Presentation.Tools;
    using global::ZentaNor.Client.Presentation.Tools.DpiScaling;
    using global::ZentaNor.Client.Presentation.ViewModels;
    using global::ZentaNor.Client.Presentation.Views;
    using global::ZentaNor.Decorators.Contract.DecoratorFactories;
    using global::ZentaNor.IoC.Interfaces;
    using global::ZentaNor.IoC.SimpleInjector;

    using Microsoft.Office.Interop.Outlook;
    using Microsoft.Win32;

    using Action = System.Action;
    using Application = Microsoft.Office.Interop.Outlook.Application;
    using Exception = System.Exception;

    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
    [Microsoft.VisualStudio.Tools.Applications.Runtime.StartupObjectAttribute(0)]
    public sealed partial class ThisAddIn :
        Microsoft.Office.Tools.Outlook.OutlookAddInBase,
        IOfficeApplication,
        IMultiDocumentApplication
    {
        static ThisAddIn()
        {
            environmentHelper = new Lazy<IEnvironmentHelper>(() => InjectionContainer.Current.Resolve<IEnvironmentHelper>(null));
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public ThisAddIn(Microsoft.Office.Tools.Outlook.Factory factory, IServiceProvider serviceProvider)
            : base(factory, serviceProvider, "AddIn", "ThisAddIn")
        {
            SHOULDNT_OPEN_SEND_AND_FILE_MAIL_USER_PROPERTY = "shouldntOpenSendAndFile";
            FoldersToCheck = new[] { OlDefaultFolders.olFolderOutbox, OlDefaultFolders.olFolderSentMail };
            officeVersion = new Lazy<OfficeVersions>(() => AddInHelper.GetOfficeVersion(Globals.ThisAddIn.Application.Version));
            isCustomScalingEnabled = new Lazy<bool>(DpiScalingNativeMethods.CheckCustomScalingIsEnabled);
            missing = Type.Missing;
            Globals.Factory = factory;
        }

        public event EventHandler<SaveDocumentEventArgs> DocumentClosing;

        public event EventHandler<DocumentEventArgs> DocumentOpen;

        public string SupportedFileTypesForOpen
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public IList<DocumentTypeFilterItem> SupportedFileTypesForSave
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public string Name
        {
            get
            {
                return outlookApplication.Name;
            }
        }

        public OfficeVersions OfficeVersion
        {
            get
            {
                return officeVersion.Value;
            }
        }

        public DocumentTypeFilterItem DefaultSaveFormat
        {
            get
            {
                return null;
            }
        }

        public OfficeApplications OfficeApplication
        {
            get
            {
                return OfficeApplications.Outlook;
            }
        }

        public Dictionary<string, string> CompatibilityConvertedFormats
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public static OutlookExplorer FindOutlookExplorerByWindowHandle(IntPtr windowHandle)
        {
            try
            {
                windowsSemaphore.Wait();
                return windows.FirstOrDefault(explorer => (IntPtr)explorer.ExplorerWindowHandle == windowHandle);
            }
            finally
            {
                windowsSemaphore.Release();
            }
        }

        public static void ResetSuggestiveLocationsForEmail(string emailAddress, List<RecentLocationStorageInfo> suggestiveLocations)
        {
            foreach (var inspectorWrapper in inspectorWrappers.Values.Where(wrapper => emailAddress.Equals(wrapper.SuggestiveLocationEmail, StringComparison.OrdinalIgnoreCase)))
            {
                inspectorWrapper.SuggestiveLocations = suggestiveLocations;
            }
        }

        public static IInspectorWrapper FindWrappedInspectorForInspector(
            Inspector inspector,
            IMarshalWrapper marshalWrapper,
            IEmailHelper emailHelper,
            IOutlookDataHelper outlookDataHelper,
            IEventStream globalEvents,
            IExceptionLogger exceptionLogger,
            IEmailAddressValidationHelper emailAddressValidationHelper,
            IEmailAttachmentsRegistrationHelper emailAttachmentsRegistrationHelper,
            IEchoingServiceAdapter echoingServiceAdapter)
        {
            var wrappedInspector = inspectorWrappers.Values.FirstOrDefault(inspectorWrapper => inspectorWrapper.Inspector == inspector);
            if (wrappedInspector == null)
            {
                wrappedInspector = CreateInspectorWrapper(inspector, marshalWrapper, emailHelper, outlookDataHelper, globalEvents, exceptionLogger, emailAddressValidationHelper, emailAttachmentsRegistrationHelper, echoingServiceAdapter);
            }

            return wrappedInspector;
        }

        public static OutlookExplorer FindOutlookExplorerForExplorer(Explorer explorer)
        {
            try
            {
                windowsSemaphore?.Wait();
                return windows?.FirstOrDefault(outlookExplorer => (object)outlookExplorer.Window == explorer);
            }
            finally
            {
                windowsSemaphore?.Release();
            }
        }

        public NavigationTreePanel GetNavigationTreePanelForExplorer(object explorer)
        {
            return NavigationTreePanelItem.GetForm(explorer) as NavigationTreePanel;
        }

        public DocumentListPanel GetDocumentListPanelForExplorer(object explorer)
        {
            return DocumentListPanelItem.GetForm(explorer) as DocumentListPanel;
        }

        public DocumentPreviewPanel GetDocumentPreviewPanelForExplorer(object explorer)
        {
            return DocumentPreviewPanelItem.GetForm(explorer) as DocumentPreviewPanel;
        }

        public void InitializeUpdateViewExplorerHandlers()
        {
            try
            {
                windowsSemaphore.Wait();
                foreach (var outlookExplorer in windows)
                {
                    outlookExplorer.AddUpdateViewHandlers();
                }

                initializeUpdateViewHandlersOnNewWindow = true;
            }
            finally
            {
                windowsSemaphore.Release();
            }
        }

        public void InvalidateControl(string controlId)
        {
            if (RibbonUI != null)
            {
                RibbonUI.InvalidateControl(controlId);
            }
        }

        public void ClearEmailSavingDataUserProperties(object email)
        {
            var isChanged = false;
            isChanged |= ClearUserPropertyIfExists(email, SHOULD_BE_SAVED_TO_ND_PROPERTY_NAME);
            isChanged |= ClearUserPropertyIfExists(email, ND_ITEM_ID_PROPERTY_NAME);
            if (isChanged)
            {
                EmailHelper.SaveMessageItem(email);
            }
        }

        public void ClearEmailUserPropertiesBeforeSending(object email)
        {
            var isChanged = false;
            isChanged |= ClearUserPropertyIfExists(email, SHOULDNT_OPEN_SEND_AND_FILE_MAIL_USER_PROPERTY);
            if (!isChanged)
            {
                isChanged |= ClearUserPropertyIfExists(email, ribbon.SHOULD_OPEN_SEND_AND_FILE_MAIL_USER_PROPERTY);
                isChanged |= ClearUserPropertyIfExists(email, "NdLocation");
            }

            if (isChanged)
            {
                EmailHelper.SaveMessageItem(email);
            }
        }

        public bool ClearUserPropertyIfExists(object email, string propertyName)
        {
            UserProperty userProperty = null;
            try
            {
                userProperty = EmailHelper.GetCustomUserPropertyFromMail(email, propertyName);
                if (userProperty != null)
                {
                    userProperty.Delete();
                    return true;
                }

                return false;
            }
            finally
            {
                MarshalWrapper.ReleaseComObject(userProperty);
            }
        }

        public IDocument Open(string fileName, bool readOnly)
        {
            return null;
        }

        public IDocument GetDocument(string localFileName)
        {
            return null;
        }

        public IOfficeDocument GetActiveDocument()
        {
            return null;
        }

        public bool IsAddInInitialized()
        {
            return isAddInInitialized;
        }

        protected override object RequestService(Guid serviceGuid)
        {
            if (serviceGuid == typeof(Microsoft.Office.Core.ICustomTaskPaneConsumer).GUID)
            {
                return CTPFactoryGettingTaskPane.Instance;
            }

            return base.RequestService(serviceGuid);
        }

        [Ignore]
        protected override Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            var container = ContainerFactory.CreateContainer();
            InjectionContainer.ExtensibilityContainer = container;
            InjectionContainer.Current = container;
            DecoratorsInjectionContainer.Current = container;

            ribbon = new Ribbon(this, container, new RegistrationsComparer(), new SimpleInjectorRegistrationFactory());
            ribbon.SetCultureFromSettings();
            ribbon.InitializeOutlookRibbonSettings();

            container.BuildUp(new Dictionary<Type, Action<object>>
            {
                { typeof(OutlookAddIn), instance => ribbon.AddIn = (OutlookAddIn)instance },
                { typeof(IExceptionLogger), instance => ribbon.ExceptionLogger = (IExceptionLogger)instance },
                { typeof(IMarshalWrapper), instance => ribbon.MarshalWrapper = (IMarshalWrapper)instance },
                { typeof(IEventStream), instance => ribbon.GlobalEvents = (IEventStream)instance },
                { typeof(INdFileExplorerAdapter), instance => ribbon.NdFileExplorerAdapter = (INdFileExplorerAdapter)instance },
                { typeof(IEmailHelper), instance => ribbon.EmailHelper = (IEmailHelper)instance },
                { typeof(ITaskFactoryHelper), instance => ribbon.TaskFactoryHelper = (ITaskFactoryHelper)instance },
                { typeof(IOutlookRibbonControlsInvalidationHelper), instance => ribbon.OutlookRibbonControlsInvalidationHelper = (IOutlookRibbonControlsInvalidationHelper)instance },
                { typeof(IOutlookDataHelper), instance => ribbon.OutlookDataHelper = (IOutlookDataHelper)instance },
                { typeof(IEchoingServiceAdapter), instance => ribbon.EchoingServiceAdapter = (IEchoingServiceAdapter)instance },
                { typeof(INotifyUploadFailedAdapter), instance => ribbon.notifyUploadFailedAdapter = (INotifyUploadFailedAdapter)instance },
                { typeof(IScheduler), instance => ribbon.AsyncScheduler = (IScheduler)instance },
                { typeof(IEmailAddressValidationHelper), instance => ribbon.EmailAddressValidationHelper = (IEmailAddressValidationHelper)instance },
                { typeof(IOutlookSettingsAdapter), instance => ribbon.OutlookSettingsAdapter = (IOutlookSettingsAdapter)instance },
                { typeof(IInternetConnectionAdapter), instance => ribbon.InternetConnectionAdapter = (IInternetConnectionAdapter)instance },
                { typeof(IEmailAttachmentsRegistrationHelper), instance => ribbon.EmailAttachmentsRegistrationHelper = (IEmailAttachmentsRegistrationHelper)instance }
            });

            container.BuildUp(new Dictionary<Type, Action<object>>
            {
                { typeof(global::ZentaNor.Client.Common.Contracts.Interfaces.IDialogFactory), instance => DialogFactory = (global::ZentaNor.Client.Common.Contracts.Interfaces.IDialogFactory)instance },
                { typeof(IMarshalWrapper), instance => MarshalWrapper = (IMarshalWrapper)instance },
                { typeof(IEmailHelper), instance => EmailHelper = (IEmailHelper)instance },
                { typeof(IEventStream), instance => GlobalEvents = (IEventStream)instance },
                { typeof(IOutlookDataHelper), instance => OutlookDataHelper = (IOutlookDataHelper)instance },
                { typeof(IPlatformConnectionStateProvider), instance => PlatformConnectionStateProvider = (IPlatformConnectionStateProvider)instance },
                { typeof(IExceptionLogger), instance => ExceptionLogger = (IExceptionLogger)instance },
                { typeof(IInjectionContainer), instance => Container = (IInjectionContainer)instance },
                { typeof(IOutlookPanelsStateChecker), instance => this.OutlookPanelsStateChecker = (IOutlookPanelsStateChecker)instance },
                { typeof(INdFileExplorerAdapter), instance => NdFileExplorerAdapter = (INdFileExplorerAdapter)instance },
                { typeof(IAddinUtilities), instance => this.AddinUtilities = (IAddinUtilities)instance },
                { typeof(IOutlookSettingsAdapter), instance => this.OutlookSettingsAdapter = (IOutlookSettingsAdapter)instance },
                { typeof(IEmailAddressValidationHelper), instance => EmailAddressValidationHelper = (IEmailAddressValidationHelper)instance },
                { typeof(IWebBrowserHelper), instance => WebBrowserHelper = (IWebBrowserHelper)instance },
                { typeof(IRegistryAdapter), instance => RegistryAdapter = (IRegistryAdapter)instance },
                { typeof(IEmailAttachmentsRegistrationHelper), instance => EmailAttachmentsRegistrationHelper = (IEmailAttachmentsRegistrationHelper)instance },
                { typeof(IEchoingServiceAdapter), instance => EchoingServiceAdapter = (IEchoingServiceAdapter)instance }
            });

            if (!isCustomScalingEnabled.Value)
            {
                ribbon.Initialize();
                ribbon.InitializeGlobalMessageSubscriptions();
            }

            return ribbon;
        }

        protected override object RequestComAddInAutomationService()
        {
            return this.AddinUtilities;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Ignore]
        protected override void Initialize()
        {
            base.Initialize();
            Application = GetHostItem<Application>(typeof(Application), "Application");
            Globals.ThisAddIn = this;
            System.Windows.Forms.Application.EnableVisualStyles();
            InitializeCachedData();
            InitializeControls();
            InitializeComponents();
            InitializeData();
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Ignore]
        protected override void FinishInitialization()
        {
            InternalStartup();
            this.OnStartup();
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Ignore]
        protected override void InitializeDataBindings()
        {
            BeginInitialization();
            BindToData();
            EndInitialization();
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Ignore]
        protected override void OnShutdown()
        {
            CustomTaskPanes.Dispose();
            base.OnShutdown();
        }

        private static OutlookExplorer FindOutlookExplorer(object window)
        {
            try
            {
                windowsSemaphore.Wait();
                return windows.FirstOrDefault(explorer => explorer.Window == window);
            }
            finally
            {
                windowsSemaphore.Release();
            }
        }

        private static IInspectorWrapper CreateInspectorWrapper(
            Inspector inspector,
            IMarshalWrapper marshalWrapper,
            IEmailHelper emailHelper,
            IOutlookDataHelper outlookDataHelper,
            IEventStream globalEvents,
            IExceptionLogger exceptionLogger,
            IEmailAddressValidationHelper emailAddressValidationHelper,
            IEmailAttachmentsRegistrationHelper emailAttachmentsRegistrationHelper,
            IEchoingServiceAdapter echoingServiceAdapter)
        {
            var inspectorWrapper = InspectorWrapperFactory.Create(inspector, exceptionLogger, globalEvents, ribbon.AddIn, marshalWrapper, emailAttachmentsRegistrationHelper);
            if (inspectorWrapper != null)
            {
                var suggestiveLocationEmail = SetSuggestiveLocationEmail(inspectorWrapper, marshalWrapper, emailHelper, outlookDataHelper, globalEvents, exceptionLogger, emailAddressValidationHelper, echoingServiceAdapter);
                inspectorWrapper.InspectorClosed += OnWrappedInspectorClosed;
                inspectorWrappers.Add(inspectorWrapper.Id, inspectorWrapper);
                globalEvents.Push(new ResetSuggestiveLocationsMessage(suggestiveLocationEmail));
            }

            return inspectorWrapper;
        }

        private static string SetSuggestiveLocationEmail(
            IInspectorWrapper inspectorWrapper,
            IMarshalWrapper marshalWrapper,
            IEmailHelper emailHelper,
            IOutlookDataHelper outlookDataHelper,
            IEventStream globalEvents,
            IExceptionLogger exceptionLogger,
            IEmailAddressValidationHelper emailAddressValidationHelper,
            IEchoingServiceAdapter echoingServiceAdapter)
        {
            object currentItem = null;
            var suggestiveLocationEmail = string.Empty;
            try
            {
                currentItem = inspectorWrapper.Inspector.CurrentItem;
                if (OutlookDocument.IsMessageItem(currentItem))
                {
                    var outlookDocument = new OutlookDocument(currentItem, marshalWrapper, outlookDataHelper, emailHelper, exceptionLogger, emailAddressValidationHelper, echoingServiceAdapter, null, false);
                    suggestiveLocationEmail = emailHelper.GetFirstSuggestedEmailAddressFromOutlookDocument(outlookDocument.OutlookMessageRecipientsInfo, null);
                    inspectorWrapper.EmailSubject = MailSubjectHelper.GetEmailNameWithoutExtension(outlookDocument.FileName);
                    inspectorWrapper.SuggestiveLocationEmail = suggestiveLocationEmail;
                }

                return suggestiveLocationEmail;
            }
            finally
            {
                marshalWrapper.ReleaseComObject(currentItem);
            }
        }

        private static void OnWrappedInspectorClosed(object sender, WrapperEventArgs e)
        {
            var inspectorWrapper = sender as IInspectorWrapper;
            if (inspectorWrapper != null)
            {
                inspectorWrapper.InspectorClosed -= OnWrappedInspectorClosed;
                inspectorWrappers.Remove(inspectorWrapper.Id);
            }
        }

        private void FormsManager_OnInitialize()
        {
            FormsManager.OnError += FormsManager_OnError;
            FormsManager.ADXNavigationPaneShow += NavigationPaneShow;
            FormsManager.GetServiceContainerControlType = () => typeof(LocalizedControlControl);

            NavigationTreePanelItem = new ADXOlFormsCollectionItem();
            NavigationTreePanelItem.ExplorerLayout = (ADXOlExplorerLayout)8;
            NavigationTreePanelItem.ExplorerItemTypes = ADXOlExplorerItemTypes.olMailItem;
            NavigationTreePanelItem.InspectorMode = (ADXOlInspectorMode)0;
            NavigationTreePanelItem.DefaultRegionState = ADXRegionState.Normal;
            NavigationTreePanelItem.AlwaysShowHeader = true;
            NavigationTreePanelItem.IsDragDropAllowed = false;
            NavigationTreePanelItem.UseOfficeThemeForBackground = true;
            NavigationTreePanelItem.FormClassName = typeof(NavigationTreePanel).FullName;
            NavigationTreePanelItem.Cached = (ADXOlCachingStrategy)2;
            NavigationTreePanelItem.IsMinimizedStateAllowed = true;
            NavigationTreePanelItem.IsHiddenStateAllowed = false;
            NavigationTreePanelItem.Enabled = this.OutlookPanelsStateChecker.ArePanelsEnabled;
            FormsManager.Items.Add(NavigationTreePanelItem);

            DocumentListPanelItem = new ADXOlFormsCollectionItem();
            DocumentListPanelItem.ExplorerLayout = (ADXOlExplorerLayout)102;
            DocumentListPanelItem.ExplorerItemTypes = ADXOlExplorerItemTypes.olMailItem;
            DocumentListPanelItem.InspectorMode = (ADXOlInspectorMode)0;
            DocumentListPanelItem.DefaultRegionState = ADXRegionState.Normal;
            DocumentListPanelItem.AlwaysShowHeader = true;
            DocumentListPanelItem.UseOfficeThemeForBackground = true;
            DocumentListPanelItem.FormClassName = typeof(DocumentListPanel).FullName;
            DocumentListPanelItem.IsHiddenStateAllowed = false;
            DocumentListPanelItem.IsMinimizedStateAllowed = false;
            DocumentListPanelItem.IsDragDropAllowed = false;
            DocumentListPanelItem.Cached = (ADXOlCachingStrategy)2;
            DocumentListPanelItem.Enabled = this.OutlookPanelsStateChecker.ArePanelsEnabled;
            FormsManager.Items.Add(DocumentListPanelItem);

            DocumentPreviewPanelItem = new ADXOlFormsCollectionItem();
            DocumentPreviewPanelItem.ExplorerLayout = (ADXOlExplorerLayout)101;
            DocumentPreviewPanelItem.ExplorerItemTypes = ADXOlExplorerItemTypes.olMailItem;
            DocumentPreviewPanelItem.IsHiddenStateAllowed = true;
            DocumentPreviewPanelItem.IsNormalStateAllowed = true;
            DocumentPreviewPanelItem.DefaultRegionState = ADXRegionState.Normal;
            DocumentPreviewPanelItem.UseOfficeThemeForBackground = true;
            DocumentPreviewPanelItem.FormClassName = typeof(DocumentPreviewPanel).FullName;
            DocumentPreviewPanelItem.Cached = (ADXOlCachingStrategy)2;
            DocumentPreviewPanelItem.IsDragDropAllowed = false;
            DocumentPreviewPanelItem.Enabled = this.OutlookPanelsStateChecker.ArePanelsEnabled;
            FormsManager.Items.Add(DocumentPreviewPanelItem);
        }

        private void NavigationPaneShow(object sender, NavigationPaneShowEventArgs args)
        {
            try
            {
                var outlookExplorer = FindOutlookExplorerByWindowHandle(args.ExplorerWindowHandle);
                if (outlookExplorer != null)
                {
                    var navigationTreePanel = GetNavigationTreePanelForExplorer(outlookExplorer.Window);
                    if (navigationTreePanel != null)
                    {
                        outlookExplorer.InitializeNavigationTreePanel(navigationTreePanel);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex, true, false);
            }
        }

        private void FormsManager_OnError(object sender, ObroVik.OL.ErrorEventArgs args)
        {
            ExceptionLogger.Log(args.Exception, true, false);
        }

        private void RegistryMonitor_Error(object sender, System.IO.ErrorEventArgs e)
        {
            ExceptionLogger.Log(e.GetException(), true, false);
        }

        private void OnRegistryChanged(object sender, EventArgs e)
        {
            var previousIsClassicRibbonView = ribbon.AddIn.IsClassinRibbonView;
            var singleLineRibbonValue = RegistryAdapter.GetValue<int?>(RegistryHive.CurrentUser, string.Format(PreferencesRegistryPath, majorOfficeVersion), EnableSingleLineRibbonRegProperty, false, false);
            ribbon.AddIn.IsClassinRibbonView = !singleLineRibbonValue.HasValue || !Convert.ToBoolean(singleLineRibbonValue.Value);
            if (previousIsClassicRibbonView != ribbon.AddIn.IsClassinRibbonView)
            {
                ribbon.InvalidateSaveGroups();
            }
        }

        private void SystemEvents_OnSessionEnding(object sender, SessionEndingEventArgs e)
        {
            WebBrowserHelper?.Shutdown();
            SystemEvents.SessionEnding -= SystemEvents_OnSessionEnding;
        }

        private void EventLogEntryWritten(object sender, EntryWrittenEventArgs e)
        {
            if (e.Entry.InstanceId == 1073741869L)
            {
                Task.Run(() =>
                {
                    var splunkEventsPublisher = windows.FirstOrDefault()?.SplunkEventsPublisher;
                    if (splunkEventsPublisher != null)
                    {
                        var bootTime = EventLogConverter.GetBootTimeForApplication(e.Entry.Message, OfficeApplicationType.Outlook);
                        splunkEventsPublisher.LogAddinLoadTime(
                            TargetProcessInfo.GetSnapshot(),
                            new AddinLoadTimeContent
                            {
                                EventLog = bootTime,
                                Application = OfficeApplicationType.Outlook.ToString()
                            });
                    }

                    EventLog.EntryWritten -= EventLogEntryWritten;
                    EventLog.Dispose();
                });
            }
        }

        private void CheckFoldersForFilingEmails(OlDefaultFolders eFolder)
        {
            var objectsToRelease = new List<object>();
            try
            {
                var outlookNamespace = Globals.ThisAddIn.Application.GetNamespace("MAPI");
                objectsToRelease.Add(outlookNamespace);
                var accounts = outlookNamespace.Accounts;
                objectsToRelease.Add(accounts);
                var accountsEnumerator = accounts.GetEnumerator();
                var filterMode = this.OutlookSettingsAdapter.GetFilterMode();
                var itemsCountToIterate = this.OutlookSettingsAdapter.GetItemsCountToIterate();
                var maxAge = this.OutlookSettingsAdapter.GetMaxAge();
                DateTime? filterDate = DateTime.Now.AddDays(-maxAge);

                while (COMRetryLaterInterceptionBehavior.Retry<bool>(() => accountsEnumerator.MoveNext()))
                {
                    var accountObjects = new List<object>();
                    var account = (Account)accountsEnumerator.Current;
                    accountObjects.Add(account);
                    var deliveryStore = account.DeliveryStore;
                    accountObjects.Add(deliveryStore);
                    try
                    {
                        MarshalWrapper.ReleaseComObject(account);
                        accountObjects.Remove(account);
                    }
                    catch
                    {
                    }

                    var folder = deliveryStore.GetDefaultFolder(eFolder);
                    accountObjects.Add(folder);
                    CheckFolderForFilingEmails(accountObjects, eFolder, folder, filterMode, itemsCountToIterate, filterDate);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex, true, false);
            }
            finally
            {
                MarshalWrapper.ReleaseComObjects(objectsToRelease, true);
                objectsToRelease.Clear();
            }
        }

        private void CheckFolderForFilingEmails(
            List<object> objectToDispose,
            OlDefaultFolders eFolder,
            MAPIFolder folderToCheck,
            OutlookFilterMode searchMode,
            int? maxItemsCount,
            DateTime? filterDate)
        {
            UserDefinedProperty ndShouldBeSavedDefinedProperty = null;
            try
            {
                var currentView = folderToCheck.CurrentView;
                objectToDispose.Add(currentView);
                var items = folderToCheck.Items;
                objectToDispose.Add(items);
                var filteredItems = FilterFolderItems(
                    items,
                    folderToCheck,
                    objectToDispose,
                    eFolder == OlDefaultFolders.olFolderOutbox ? OutlookFilterMode.Find : searchMode,
                    maxItemsCount,
                    filterDate,
                    out ndShouldBeSavedDefinedProperty);

                if (eFolder == OlDefaultFolders.olFolderOutbox)
                {
                    foreach (var item in filteredItems)
                    {
                        var sentFolder = EmailHelper.GetSaveSentMessageFolder(item);
                        try
                        {
                            try
                            {
                                AddSubscription(sentFolder, EmailHelper.GetEntryId(item));
                                CallSendWithoutSendAndFile((MailItem)item);
                            }
                            catch (Exception ex)
                            {
                                ExceptionLogger.Log(ex, true, false);
                                MarshalWrapper.ReleaseComObject(item);
                            }
                        }
                        finally
                        {
                            MarshalWrapper.ReleaseComObject(sentFolder);
                        }
                    }
                }
                else if (eFolder == OlDefaultFolders.olFolderSentMail)
                {
                    foreach (var item in filteredItems)
                    {
                        try
                        {
                            TrySaveEmail(item);
                        }
                        catch (Exception ex)
                        {
                            ExceptionLogger.Log(ex, true, false);
                            MarshalWrapper.ReleaseComObject(item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex, true, false);
            }
            finally
            {
                if (ndShouldBeSavedDefinedProperty != null)
                {
                    ndShouldBeSavedDefinedProperty.Delete();
                }

                MarshalWrapper.ReleaseComObjects(objectToDispose, true);
                objectToDispose.Clear();
            }
        }

        private IEnumerable FilterFolderItems(
            Items itemsToCheck,
            MAPIFolder folderToCheck,
            List<object> objectToDispose,
            OutlookFilterMode searchMode,
            int? maxItemsCount,
            DateTime? filterDate,
            out UserDefinedProperty ndShouldBeSavedDefinedProperty)
        {
            ndShouldBeSavedDefinedProperty = null;
            var itemsCount = maxItemsCount ?? itemsToCheck.Count;
            if (itemsCount > itemsToCheck.Count)
            {
                itemsCount = itemsToCheck.Count;
            }

            var filter = filterDate.HasValue
                ? string.Format("{0} And (urn:schemas:httpmail:date >='{1:MM/dd/yyyy hh:mm tt}')", ND_SHOULD_BE_SAVED_EMAILS_FILTER, filterDate.Value)
                : ND_SHOULD_BE_SAVED_EMAILS_FILTER;

            IEnumerable result = null;
            UserDefinedProperties userDefinedProperties;
            switch (searchMode)
            {
                case OutlookFilterMode.Restrict:
                    userDefinedProperties = folderToCheck.UserDefinedProperties;
                    objectToDispose.Add(userDefinedProperties);
                    ndShouldBeSavedDefinedProperty = userDefinedProperties.Add(SHOULD_BE_SAVED_TO_ND_PROPERTY_NAME, OlUserPropertyType.olYesNo, Type.Missing, Type.Missing);
                    objectToDispose.Add(ndShouldBeSavedDefinedProperty);
                    result = itemsToCheck.Restrict(filter);
                    break;

                case OutlookFilterMode.Find:
                    userDefinedProperties = folderToCheck.UserDefinedProperties;
                    objectToDispose.Add(userDefinedProperties);
                    ndShouldBeSavedDefinedProperty = userDefinedProperties.Add(SHOULD_BE_SAVED_TO_ND_PROPERTY_NAME, OlUserPropertyType.olYesNo, Type.Missing, Type.Missing);
                    objectToDispose.Add(ndShouldBeSavedDefinedProperty);
                    var foundItems = new List<object>();
                    object foundItem = itemsToCheck.Find(filter);
                    while (foundItem != null)
                    {
                        foundItems.Add(foundItem);
                        foundItem = itemsToCheck.FindNext();
                    }

                    result = foundItems;
                    break;

                case OutlookFilterMode.Iterate:
                    var iteratedItems = new List<object>();
                    var lastCheckedIndex = 0;
                    var processedCount = 0;
                    for (var index = itemsCount; index >= 1; index--, processedCount++)
                    {
                        lastCheckedIndex = index;
                        object item = itemsToCheck[index];
                        objectToDispose.Add(item);
                        bool stopCycle;
                        if (CheckItem(item as MailItem, filterDate, out stopCycle))
                        {
                            objectToDispose.Remove(item);
                            iteratedItems.Add(item);
                        }

                        if (stopCycle)
                        {
                            break;
                        }
                    }

                    for (var index = 1; index < lastCheckedIndex && processedCount < itemsCount; index++, processedCount++)
                    {
                        object item = itemsToCheck[index];
                        objectToDispose.Add(item);
                        bool stopCycle;
                        if (CheckItem(item as MailItem, filterDate, out stopCycle))
                        {
                            objectToDispose.Remove(item);
                            iteratedItems.Add(item);
                        }

                        if (stopCycle)
                        {
                            break;
                        }
                    }

                    result = iteratedItems;
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            return result;
        }

        private bool CheckItem(MailItem mailItem, DateTime? filterDate, out bool stopCycle)
        {
            stopCycle = false;
            if (mailItem != null)
            {
                var shouldBeSavedProperty = EmailHelper.GetCustomUserPropertyFromMail(mailItem, SHOULD_BE_SAVED_TO_ND_PROPERTY_NAME);
                try
                {
                    var shouldBeSaved = (shouldBeSavedProperty != null ? shouldBeSavedProperty.Value : null) as bool?;
                    var isInDateRange = !filterDate.HasValue || mailItem.SentOn >= filterDate.Value;
                    if (!isInDateRange)
                    {
                        stopCycle = true;
                        return false;
                    }

                    if (shouldBeSaved.HasValue)
                    {
                        return true;
                    }
                }
                finally
                {
                    MarshalWrapper.ReleaseComObject(shouldBeSavedProperty);
                }
            }

            return false;
        }

        private void CallSendWithoutSendAndFile(MailItem email)
        {
            UserProperty shouldntOpenSendAndFileProperty = null;
            UserProperties userProperties = null;
            try
            {
                if (email != null)
                {
                    userProperties = EmailHelper.GetUserPropertiesCollection(email);
                    shouldntOpenSendAndFileProperty = EmailHelper.AddBooleanCustomUserPropertyToCollection(userProperties, SHOULDNT_OPEN_SEND_AND_FILE_MAIL_USER_PROPERTY, true);
                    ((_MailItem)email).Send();
                }
            }
            finally
            {
                if (shouldntOpenSendAndFileProperty != null)
                {
                    shouldntOpenSendAndFileProperty.Delete();
                }

                MarshalWrapper.ReleaseComObject(userProperties);
                MarshalWrapper.ReleaseComObject(shouldntOpenSendAndFileProperty);
            }
        }

        private void InitializePanelViewModelsForExplorer(OutlookExplorer outlookExplorer)
        {
            if (!this.OutlookPanelsStateChecker.ArePanelsEnabled)
            {
                return;
            }

            var documentListPanel = GetDocumentListPanelForExplorer(outlookExplorer.Window);
            if (documentListPanel == null)
            {
                return;
            }

            outlookExplorer.InitializeDocumentListPanel(documentListPanel);

            var documentPreviewPanel = GetDocumentPreviewPanelForExplorer(outlookExplorer.Window);
            if (documentPreviewPanel != null)
            {
                outlookExplorer.InitializeDocumentPreviewPanel(documentPreviewPanel);
            }

            var navigationTreePanel = GetNavigationTreePanelForExplorer(outlookExplorer.Window);
            if (navigationTreePanel != null)
            {
                outlookExplorer.InitializeNavigationTreePanel(navigationTreePanel);
            }
        }

        private void OnExplorersNewExplorer(Explorer explorer)
        {
            if (FindOutlookExplorer(explorer) != null)
            {
                return;
            }

            var outlookExplorer = new OutlookExplorer(
                explorer,
                GlobalEvents,
                ExceptionLogger,
                MarshalWrapper,
                NdFileExplorerAdapter,
                ribbon.AddIn,
                Container.Resolve<OutlookRepositoryBrowserViewModel>(null),
                WebBrowserHelper,
                EmailAttachmentsRegistrationHelper);
            InitializePanelViewModelsForExplorer(outlookExplorer);
            outlookExplorer.Close += WrappedWindow_Close;
            if (initializeUpdateViewHandlersOnNewWindow)
            {
                outlookExplorer.AddUpdateViewHandlers();
            }

            windows.Add(outlookExplorer);
        }

        private void WrappedWindow_Close(object sender, EventArgs e)
        {
            var outlookExplorer = (OutlookExplorer)sender;
            outlookExplorer.Close -= WrappedWindow_Close;
            windowsSemaphore.Wait();
            windows.Remove(outlookExplorer);
            windowsSemaphore.Release();
        }

        private void OnInspectorCreated(Inspector inspector)
        {
            CreateInspectorWrapper(inspector, MarshalWrapper, EmailHelper, OutlookDataHelper, GlobalEvents, ExceptionLogger, EmailAddressValidationHelper, EmailAttachmentsRegistrationHelper, EchoingServiceAdapter);
        }

        private void AppEvents_OnQuit()
        {
            WebBrowserHelper?.Shutdown();
        }

        private void Outlook_ItemSend(object item, ref bool cancel)
        {
            var shouldOpenSendAndFile = false;
            try
            {
                shouldOpenSendAndFile = ribbon.GetShouldOpenSendAndFileDialogForCurrentMail(item) && !PlatformConnectionStateProvider.IsIntegrationDisabled(false);
                if (!shouldOpenSendAndFile)
                {
                    return;
                }
            }
            finally
            {
                ClearEmailUserPropertiesBeforeSending(item);
                if (!shouldOpenSendAndFile)
                {
                    MarshalWrapper.ReleaseComObject(item);
                }
            }

            var sentFolder = EmailHelper.GetSaveSentMessageFolder(item);
            try
            {
                AddSubscription(sentFolder, EmailHelper.GetEntryId(item));
            }
            finally
            {
                MarshalWrapper.ReleaseComObject(sentFolder);
            }

            var suggestedEmailAddress = string.Empty;
            var outlookDocument = new OutlookDocument(item, MarshalWrapper, OutlookDataHelper, EmailHelper, ExceptionLogger, EmailAddressValidationHelper, EchoingServiceAdapter, null, false);
            UserProperties userProperties = null;
            UserProperty treatAsOutgoingProperty = null;
            UserProperty shouldBeSavedProperty = null;
            UserProperty itemIdProperty = null;
            try
            {
                suggestedEmailAddress = EmailHelper.GetFirstSuggestedEmailAddressFromOutlookDocument(outlookDocument.OutlookMessageRecipientsInfo, false);
                using (var sendAndFileViewModel = Container.Resolve<SendAndFileDialogViewModel>(null))
                {
                    sendAndFileViewModel.Initialize(new SuggestedLocationsLoadingData(suggestedEmailAddress, ribbon.AddIn.RetainProfileAttributesMode.Value), outlookDocument.FileName);
                    sendAndFileViewModel.LocationsManagementViewModel.SelectedLocationsViewModel.IsForNewDocument = true;
                    var dialogResult = DialogFactory.ShowDialog<SendAndFileWindow>(sendAndFileViewModel, false);
                    if (dialogResult.HasValue && dialogResult.Value)
                    {
                        if (sendAndFileViewModel.SendAndFileResult == SendAndFileDialogViewModel.SendAndFileUserChoice.SendAndFile)
                        {
                            var documentsForSaving = new List<IOutlookDocumentForSaving> { outlookDocument };
                            var selectedLocations = sendAndFileViewModel.LocationsManagementViewModel?.SelectedLocationsViewModel?.SelectedLocations?
                                .Select(location => location.Model)
                                .ToList();
                            GlobalEvents.Push(new SavingProcessInitializedMessage(documentsForSaving, selectedLocations));

                            userProperties = EmailHelper.GetUserPropertiesCollection(item);
                            if (userProperties != null)
                            {
                                shouldBeSavedProperty = EmailHelper.AddBooleanCustomUserPropertyToCollection(userProperties, SHOULD_BE_SAVED_TO_ND_PROPERTY_NAME, true);
                                itemIdProperty = EmailHelper.AddStringCustomUserPropertyToCollection(userProperties, ND_ITEM_ID_PROPERTY_NAME, sendAndFileViewModel.AssignedOutlookItemId);
                                treatAsOutgoingProperty = EmailHelper.AddBooleanCustomUserPropertyToCollection(userProperties, TREAT_AS_OUTGOING_PROPRTY_NAME, true);
                                EmailHelper.SaveMessageItem(item);
                            }
                        }
                        else
                        {
                            ClearEmailSavingDataUserProperties(item);
                            RemoveSubscriptionForItem(EmailHelper.GetEntryId(item));
                        }
                    }
                    else if (!sendAndFileViewModel.IsForceClosed)
                    {
                        ClearEmailSavingDataUserProperties(item);
                        RemoveSubscriptionForItem(EmailHelper.GetEntryId(item));
                        cancel = true;
                    }
                }
            }
            finally
            {
                outlookDocument.Dispose();
                MarshalWrapper.ReleaseComObject(treatAsOutgoingProperty);
                MarshalWrapper.ReleaseComObject(itemIdProperty);
                MarshalWrapper.ReleaseComObject(shouldBeSavedProperty);
                MarshalWrapper.ReleaseComObject(userProperties);
            }
        }

        private void RemoveSubscriptionForItem(string itemEntryId)
        {
            subscriptionsSemaphore.Wait();
            try
            {
                var subscriptionInfo = subscriptions.FirstOrDefault(info => info.EntriesIdsToProcess.Contains(itemEntryId));
                if (subscriptionInfo != null)
                {
                    subscriptionInfo.EntriesIdsToProcess.Remove(itemEntryId);
                    if (!subscriptionInfo.EntriesIdsToProcess.Any())
                    {
                        subscriptionInfo.Items.ItemAdd -= subscriptionInfo.ItemAddHandler;
                        MarshalWrapper.ReleaseComObject(subscriptionInfo.Items);
                        subscriptions.Remove(subscriptionInfo);
                    }
                }
            }
            finally
            {
                subscriptionsSemaphore.Release();
            }
        }

        private void TrySaveEmail(object item)
        {
            var shouldBeSavedProperty = EmailHelper.GetCustomUserPropertyFromMail(item, SHOULD_BE_SAVED_TO_ND_PROPERTY_NAME);
            if (shouldBeSavedProperty == null)
            {
                return;
            }

            var itemIdProperty = EmailHelper.GetCustomUserPropertyFromMail(item, ND_ITEM_ID_PROPERTY_NAME);
            if (itemIdProperty == null)
            {
                return;
            }

            ribbon.AddIn.SaveEmail(item, itemIdProperty, shouldBeSavedProperty, () => RemoveSubscriptionForItem(EmailHelper.GetEntryId(item)));
        }

        private void CheckDefaultFoldersForFilingEmails()
        {
            foreach (var folderToCheck in this.FoldersToCheck)
            {
                this.CheckFoldersForFilingEmails(folderToCheck);
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Ignore]
        private void InitializeCachedData()
        {
            if (DataHost == null)
            {
                return;
            }

            if (DataHost.IsCacheInitialized)
            {
                DataHost.FillCachedData(this);
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Ignore]
        private void InitializeData()
        {
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Ignore]
        private void BindToData()
        {
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        [Ignore]
        private void StartCaching(string MemberName)
        {
            DataHost.StartCaching(this, MemberName);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        [Ignore]
        private void StopCaching(string MemberName)
        {
            DataHost.StopCaching(this, MemberName);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        [Ignore]
        private bool IsCached(string MemberName)
        {
            return DataHost.IsCached(this, MemberName);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Ignore]
        private void BeginInitialization()
        {
            this.BeginInit();
            CustomTaskPanes.BeginInit();
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Ignore]
        private void EndInitialization()
        {
            CustomTaskPanes.EndInit();
            this.EndInit();
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Ignore]
        private void InitializeControls()
        {
            CustomTaskPanes = Globals.Factory.CreateCustomTaskPaneCollection(null, null, "CustomTaskPanes", "CustomTaskPanes", this);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Ignore]
        private void InitializeComponents()
        {
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        [Ignore]
        private bool NeedsFill(string MemberName)
        {
            return DataHost.NeedsFill(this, MemberName);
        }
    }
}
