#region

using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Threading;
using System.Threading.Tasks;

using ObroVik.OL;

using DecoratorAddin.Attributes;
using DecoratorAddin.Decorators;

using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Win32;

using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Converters;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.OutlookAddIn.InspectorWrappers;
using ZentaNor.Client.OutlookAddIn.Interfaces;
using ZentaNor.Client.OutlookAddIn.OutlookPanels;
using ZentaNor.Client.Presentation.Infrastructure;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.Tools.DpiScaling;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.Decorators;
using ZentaNor.Decorators.DecoratorFactories;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;

using Application = Microsoft.Office.Interop.Outlook.Application;
using Exception = System.Exception;

#endregion

namespace ZentaNor.Client.OutlookAddIn
{
    [Microsoft.VisualStudio.Tools.Applications.Runtime.StartupObject(0)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public sealed partial class ThisAddIn : OutlookAddInBase, IOfficeApplication, IMultiDocumentApplication
    {
        #region Data members

        private readonly object missing = Type.Missing;

        private readonly string SHOULDNT_OPEN_SEND_AND_FILE_MAIL_USER_PROPERTY = "shouldntOpenSendAndFile";

        private static readonly Lazy<IEnvironmentHelper> environmentHelper = new Lazy<IEnvironmentHelper>(() => InjectionContainer.Current.Resolve<IEnvironmentHelper>());

        private readonly Lazy<OfficeVersions> officeVersion = new Lazy<OfficeVersions>(() => AddInHelper.GetOfficeVersion(Globals.ThisAddIn.Application.Version));

        private readonly Lazy<bool> isCustomScalingEnabled = new Lazy<bool>(DpiScalingNativeMethods.CheckCustomScalingIsEnabled);

        private EventHandler<SaveDocumentEventArgs> documentClosing;

        private EventHandler<DocumentEventArgs> documentOpen;

        private Application outlookApplication;

        public Application Application { get; private set; }

        public string Name => outlookApplication.Name;

        public OfficeVersions OfficeVersion => officeVersion.Value;

        public DocumentTypeFilterItem DefaultSaveFormat => null;

        public OfficeApplications OfficeApplication => OfficeApplications.Outlook;

        public Dictionary<string, string> CompatibilityConvertedFormats => throw new NotSupportedException();

        private static readonly Lazy<TraceLogCallDecorator> TraceLogCallDecorator =
            new Lazy<TraceLogCallDecorator>(DefaultFactory.GetDecorator<TraceLogCallDecorator>);

        #endregion Data members

        #region Forms manager and system events

        private void FormsManager_OnInitialize()
        {
            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new object[] { }
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                FormsManager.OnError += FormsManager_OnError;
                FormsManager.ADXNavigationPaneShow += NavigationPaneShow;
                FormsManager.GetServiceContainerControlType = () => typeof(LocalizedControlControl);

                NavigationTreePanelItem = new ADXOlFormsCollectionItem();
                NavigationTreePanelItem.ExplorerLayout = ADXOlExplorerLayout.BottomNavigationPane;
                NavigationTreePanelItem.ExplorerItemTypes = ADXOlExplorerItemTypes.olMailItem;
                NavigationTreePanelItem.InspectorMode = ADXOlInspectorMode.Compose;
                NavigationTreePanelItem.DefaultRegionState = ADXRegionState.Minimized;
                NavigationTreePanelItem.AlwaysShowHeader = true;
                NavigationTreePanelItem.IsDragDropAllowed = false;
                NavigationTreePanelItem.UseOfficeThemeForBackground = true;
                NavigationTreePanelItem.FormClassName = typeof(NavigationTreePanel).FullName;
                NavigationTreePanelItem.Cached = ADXOlCachingStrategy.OneInstanceForAllFolders;
                NavigationTreePanelItem.IsMinimizedStateAllowed = true;
                NavigationTreePanelItem.IsHiddenStateAllowed = false;
                NavigationTreePanelItem.Enabled = OutlookPanelsStateChecker.ArePanelsEnabled;
                FormsManager.Items.Add(NavigationTreePanelItem);

                DocumentListPanelItem = new ADXOlFormsCollectionItem();
                DocumentListPanelItem.ExplorerLayout = ADXOlExplorerLayout.DockTop;
                DocumentListPanelItem.ExplorerItemTypes = ADXOlExplorerItemTypes.olMailItem;
                DocumentListPanelItem.InspectorMode = ADXOlInspectorMode.Compose;
                DocumentListPanelItem.DefaultRegionState = ADXRegionState.Minimized;
                DocumentListPanelItem.AlwaysShowHeader = true;
                DocumentListPanelItem.UseOfficeThemeForBackground = true;
                DocumentListPanelItem.FormClassName = typeof(DocumentListPanel).FullName;
                DocumentListPanelItem.IsHiddenStateAllowed = false;
                DocumentListPanelItem.IsMinimizedStateAllowed = false;
                DocumentListPanelItem.IsDragDropAllowed = false;
                DocumentListPanelItem.Cached = ADXOlCachingStrategy.OneInstanceForAllFolders;
                DocumentListPanelItem.Enabled = OutlookPanelsStateChecker.ArePanelsEnabled;
                FormsManager.Items.Add(DocumentListPanelItem);

                DocumentPreviewPanelItem = new ADXOlFormsCollectionItem();
                DocumentPreviewPanelItem.ExplorerLayout = ADXOlExplorerLayout.DockRight;
                DocumentPreviewPanelItem.ExplorerItemTypes = ADXOlExplorerItemTypes.olMailItem;
                DocumentPreviewPanelItem.IsHiddenStateAllowed = true;
                DocumentPreviewPanelItem.IsNormalStateAllowed = true;
                DocumentPreviewPanelItem.DefaultRegionState = ADXRegionState.Minimized;
                DocumentPreviewPanelItem.UseOfficeThemeForBackground = true;
                DocumentPreviewPanelItem.FormClassName = typeof(DocumentPreviewPanel).FullName;
                DocumentPreviewPanelItem.Cached = ADXOlCachingStrategy.OneInstanceForAllFolders;
                DocumentPreviewPanelItem.IsDragDropAllowed = false;
                DocumentPreviewPanelItem.Enabled = OutlookPanelsStateChecker.ArePanelsEnabled;
                FormsManager.Items.Add(DocumentPreviewPanelItem);
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        private void NavigationPaneShow(object sender, NavigationPaneShowEventArgs args)
        {
            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new[] {sender, args}
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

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
                    ExceptionLogger.Log(ex);
                }
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        public NavigationTreePanel GetNavigationTreePanelForExplorer(object explorer)
        {
            NavigationTreePanel result = null;

            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new[] {explorer}
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                result = NavigationTreePanelItem.GetForm(explorer) as NavigationTreePanel;
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, result);

            return result;
        }

        public DocumentListPanel GetDocumentListPanelForExplorer(object explorer)
        {
            DocumentListPanel result = null;

            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new[] {explorer}
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                result = DocumentListPanelItem.GetForm(explorer) as DocumentListPanel;
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, result);

            return result;
        }

        public DocumentPreviewPanel GetDocumentPreviewPanelForExplorer(object explorer)
        {
            DocumentPreviewPanel result = null;

            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new[] {explorer}
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                result = DocumentPreviewPanelItem.GetForm(explorer) as DocumentPreviewPanel;
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, result);

            return result;
        }

        private void FormsManager_OnError(object sender, ObroVik.OL.ErrorEventArgs args)
        {
            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new[] {sender, args}
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                ExceptionLogger.Log(args.Exception);
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        protected override object RequestService(Guid serviceGuid)
        {
            object result = null;

            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new object[] {serviceGuid}
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                if (serviceGuid == typeof(ICustomTaskPaneConsumer).GUID)
                {
                    result = CTPFactoryGettingTaskPane.Instance;
                }
                else
                {
                    result = base.RequestService(serviceGuid);
                }
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, result);

            return result;
        }

        private void RegistryMonitor_Error(object sender, System.IO.ErrorEventArgs e)
        {
            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new[] {sender, e}
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                ExceptionLogger.Log(e.GetException());
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        private void OnRegistryChanged(object sender, EventArgs e)
        {
            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new[] {sender, e}
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                var previousIsClassicRibbonView = ribbon.AddIn.IsClassinRibbonView;

                var singleLineRibbonValue = RegistryAdapter.GetValue<int?>(RegistryHive.CurrentUser,
                                                                            string.Format(PreferencesRegistryPath, majorOfficeVersion),
                                                                            EnableSingleLineRibbonRegProperty,
                                                                            false);

                ribbon.AddIn.IsClassinRibbonView = !singleLineRibbonValue.HasValue || !Convert.ToBoolean(singleLineRibbonValue.Value);

                if (previousIsClassicRibbonView != ribbon.AddIn.IsClassinRibbonView)
                {
                    ribbon.InvalidateSaveGroups();
                }
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        private void SystemEvents_OnSessionEnding(object sender, SessionEndingEventArgs e)
        {
            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new[] {sender, e}
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                WebBrowserHelper?.Shutdown();
                SystemEvents.SessionEnding -= SystemEvents_OnSessionEnding;
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        #endregion Forms manager and system events

        #region Doc and App members

        private static EventLog EventLog;

        private void EventLogEntryWritten(object sender, EntryWrittenEventArgs e)
        {
            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new[] {sender, e}
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                if (e.Entry.InstanceId == 1073741869L)
                {
                    Task.Run(() =>
                             {
                                 var splunkEventsPublisher = windows.FirstOrDefault()?.SplunkEventsPublisher;
                                 if (splunkEventsPublisher != null)
                                 {
                                     var eventLog = EventLogConverter.GetBootTimeForApplication(e.Entry.Message, OfficeApplicationType.Outlook);

                                     var addinLoadTimeContent = new AddinLoadTimeContent
                                                                {
                                                                    EventLog = eventLog,
                                                                    Application = OfficeApplicationType.Outlook.ToString()
                                                                };

                                     splunkEventsPublisher.LogAddinLoadTime(TargetProcessInfo.GetSnapshot(), addinLoadTimeContent);
                                 }

                                 EventLog.EntryWritten -= EventLogEntryWritten;
                                 EventLog.Dispose();
                             });
                }
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        private readonly OlDefaultFolders[] FoldersToCheck =
        {
            OlDefaultFolders.olFolderOutbox,
            OlDefaultFolders.olFolderSentMail
        };

        private void CheckFoldersForFilingEmails()
        {
            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new object[] { }
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                foreach (OlDefaultFolders folder in FoldersToCheck)
                {
                    CheckFoldersForFilingEmails(folder);
                }
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        private void CheckFoldersForFilingEmails(OlDefaultFolders eFolder)
        {
            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new object[] {eFolder}
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                var objectToDispose = new List<object>();

                try
                {
                    var mapiNamespace = Globals.ThisAddIn.Application.GetNamespace("MAPI");
                    objectToDispose.Add(mapiNamespace);

                    var accountsForCheck = mapiNamespace.Accounts;
                    objectToDispose.Add(accountsForCheck);

                    var accountsEnumerator = accountsForCheck.GetEnumerator();
                    var searchMode = OutlookSettingsAdapter.GetFilterMode();
                    var maxItemsCount = OutlookSettingsAdapter.GetItemsCountToIterate();
                    var maxAge = OutlookSettingsAdapter.GetMaxAge();
                    var filterDate = DateTime.Now.AddDays(-maxAge);

                    while (COMRetryLaterInterceptionBehavior.Retry(() => accountsEnumerator.MoveNext()))
                    {
                        var collectionToDispose = new List<object>();

                        var account = (Account)accountsEnumerator.Current;
                        collectionToDispose.Add(account);

                        var accountDeliveryStore = account.DeliveryStore;
                        collectionToDispose.Add(accountDeliveryStore);

                        try
                        {
                            MarshalWrapper.ReleaseComObject(account);
                            collectionToDispose.Remove(account);
                        }
                        catch
                        {
                        }

                        var folderForCheck = accountDeliveryStore.GetDefaultFolder(eFolder);
                        collectionToDispose.Add(folderForCheck);

                        CheckFolderForFilingEmails(collectionToDispose,
                                                   eFolder,
                                                   folderForCheck,
                                                   searchMode,
                                                   maxItemsCount,
                                                   filterDate);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionLogger.Log(ex);
                }
                finally
                {
                    MarshalWrapper.ReleaseComObjects(objectToDispose);
                    objectToDispose.Clear();
                }
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        private void CheckFolderForFilingEmails(List<object> objectToDispose,
                                                OlDefaultFolders eFolder,
                                                MAPIFolder folderToCheck,
                                                OutlookFilterMode searchMode,
                                                int? maxItemsCount,
                                                DateTime? filterDate)
        {
            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new object[]
                                                        {
                                                            objectToDispose,
                                                            eFolder,
                                                            folderToCheck,
                                                            searchMode,
                                                            maxItemsCount,
                                                            filterDate
                                                        }
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                UserDefinedProperty ndShouldBeSavedDefinedProperty = null;

                try
                {
                    var folderView = folderToCheck.CurrentView;
                    objectToDispose.Add(folderView);

                    var itemsToCheck = folderToCheck.Items;
                    objectToDispose.Add(itemsToCheck);

                    var emails = FilterFolderItems(itemsToCheck,
                                                   folderToCheck,
                                                   objectToDispose,
                                                   eFolder == OlDefaultFolders.olFolderOutbox
                                                       ? OutlookFilterMode.Find
                                                       : searchMode,
                                                   maxItemsCount,
                                                   filterDate,
                                                   out ndShouldBeSavedDefinedProperty);

                    if (eFolder == OlDefaultFolders.olFolderOutbox)
                    {
                        foreach (object email in emails)
                        {
                            var saveSentMessageFolder = EmailHelper.GetSaveSentMessageFolder(email);

                            try
                            {
                                AddSubscription(saveSentMessageFolder, EmailHelper.GetEntryId(email));

                                CallSendWithoutSendAndFile((MailItem)email);
                            }
                            catch (Exception ex)
                            {
                                ExceptionLogger.Log(ex);
                                MarshalWrapper.ReleaseComObject(email);
                            }
                            finally
                            {
                                MarshalWrapper.ReleaseComObject(saveSentMessageFolder);
                            }
                        }
                    }
                    else if (eFolder == OlDefaultFolders.olFolderSentMail)
                    {
                        foreach (object email in emails)
                        {
                            try
                            {
                                TrySaveEmail(email);
                            }
                            catch (Exception ex)
                            {
                                ExceptionLogger.Log(ex);
                                MarshalWrapper.ReleaseComObject(email);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionLogger.Log(ex);
                }
                finally
                {
                    if (ndShouldBeSavedDefinedProperty != null)
                    {
                        ndShouldBeSavedDefinedProperty.Delete();
                    }

                    MarshalWrapper.ReleaseComObjects(objectToDispose);
                    objectToDispose.Clear();
                }
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        private IEnumerable FilterFolderItems(Items itemsToCheck,
                                              MAPIFolder folderToCheck,
                                              List<object> objectToDispose,
                                              OutlookFilterMode searchMode,
                                              int? maxItemsCount,
                                              DateTime? filterDate,
                                              out UserDefinedProperty ndShouldBeSavedDefinedProperty)
        {
            IEnumerable result = null;
            ndShouldBeSavedDefinedProperty = null;

            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new object[]
                                                        {
                                                            itemsToCheck,
                                                            folderToCheck,
                                                            objectToDispose,
                                                            searchMode,
                                                            maxItemsCount,
                                                            filterDate,
                                                            ndShouldBeSavedDefinedProperty
                                                        }
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                IEnumerable emails;

                var itemCount = maxItemsCount ?? itemsToCheck.Count;

                if (itemCount > itemsToCheck.Count)
                {
                    itemCount = itemsToCheck.Count;
                }

                var filterForEmailsFeedback = filterDate.HasValue
                    ? $"{ND_SHOULD_BE_SAVED_EMAILS_FILTER} And (urn:schemas:httpmail:date >='{filterDate.Value:MM/dd/yyyy hh:mm tt}')"
                    : ND_SHOULD_BE_SAVED_EMAILS_FILTER;

                emails = null;
                switch (searchMode)
                {
                    case OutlookFilterMode.Restrict:

                        var userDefinedPropertiesRestrict = folderToCheck.UserDefinedProperties;
                        objectToDispose.Add(userDefinedPropertiesRestrict);

                        ndShouldBeSavedDefinedProperty = userDefinedPropertiesRestrict.Add(SHOULD_BE_SAVED_TO_ND_PROPERTY_NAME,
                                                                                           OlUserPropertyType.olYesNo);
                        objectToDispose.Add(ndShouldBeSavedDefinedProperty);

                        emails = itemsToCheck.Restrict(filterForEmailsFeedback);

                        break;
                    case OutlookFilterMode.Find:
                        var userDefinedPropertiesFind = folderToCheck.UserDefinedProperties;
                        objectToDispose.Add(userDefinedPropertiesFind);

                        ndShouldBeSavedDefinedProperty = userDefinedPropertiesFind.Add(SHOULD_BE_SAVED_TO_ND_PROPERTY_NAME,
                                                                                       OlUserPropertyType.olYesNo);

                        objectToDispose.Add(ndShouldBeSavedDefinedProperty);

                        emails = new List<object>();

                        var foundedFilteringEmails = itemsToCheck.Find(filterForEmailsFeedback);

                        while (foundedFilteringEmails != null)
                        {
                            ((List<object>)emails).Add(foundedFilteringEmails);
                            foundedFilteringEmails = itemsToCheck.FindNext();
                        }

                        break;
                    case OutlookFilterMode.Iterate:

                        emails = new List<object>();

                        var itemsProcessed = 0;
                        var itemsAdded = 0;

                        for (var i = itemCount; i >= 1; i--, itemsAdded++)
                        {
                            itemsProcessed = i;
                            var itemToCheck = itemsToCheck[i];

                            objectToDispose.Add(itemToCheck);

                            var itemAdded = CheckItem(itemToCheck as MailItem, filterDate, out var stopCycle);

                            if (itemAdded)
                            {
                                objectToDispose.Remove(itemToCheck);
                                ((List<object>)emails).Add(itemToCheck);
                            }

                            if (stopCycle)
                            {
                                break;
                            }
                        }

                        for (var i = 1; (i < itemsProcessed) && (itemsAdded < itemCount); i++, itemsAdded++)
                        {
                            var itemToCheck = itemsToCheck[i];

                            objectToDispose.Add(itemToCheck);

                            var itemAdded = CheckItem(itemToCheck as MailItem, filterDate, out var stopCycle);

                            if (itemAdded)
                            {
                                objectToDispose.Remove(itemToCheck);
                                ((List<object>)emails).Add(itemToCheck);
                            }

                            if (stopCycle)
                            {
                                break;
                            }
                        }

                        break;
                    default:

                        throw new ArgumentOutOfRangeException();
                }

                result = emails;
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, result);

            return result;
        }

        private bool CheckItem(MailItem mailItem, DateTime? filterDate, out bool stopCycle)
        {
            var returnResult = false;
            stopCycle = false;

            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new object[] {mailItem, filterDate, stopCycle}
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                stopCycle = false;

                if (mailItem != null)
                {
                    var shouldBeSavedToNdProperty =
                        EmailHelper.GetCustomUserPropertyFromMail(mailItem, SHOULD_BE_SAVED_TO_ND_PROPERTY_NAME);

                    try
                    {
                        var propValue = shouldBeSavedToNdProperty?.Value as bool?;

                        if (filterDate.HasValue && mailItem.SentOn < filterDate.Value)
                        {
                            stopCycle = true;

                            returnResult = false;
                        }
                        else if (propValue != null)
                        {
                            returnResult = true;
                        }
                    }
                    finally
                    {
                        MarshalWrapper.ReleaseComObject(shouldBeSavedToNdProperty);
                    }
                }
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, returnResult);

            return returnResult;
        }

        private void CallSendWithoutSendAndFile(MailItem email)
        {
            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new object[] {email}
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                UserProperty shoudntOpenSendAndFileMailProperty = null;
                UserProperties userProperties = null;

                try
                {
                    if (email != null)
                    {
                        userProperties = EmailHelper.GetUserPropertiesCollection(email);
                        shoudntOpenSendAndFileMailProperty =
                            EmailHelper.AddBooleanCustomUserPropertyToCollection(userProperties,
                                                                                 SHOULDNT_OPEN_SEND_AND_FILE_MAIL_USER_PROPERTY,
                                                                                 true);
                        ((_MailItem)email).Send();
                    }
                }
                finally
                {
                    if (shoudntOpenSendAndFileMailProperty != null)
                    {
                        shoudntOpenSendAndFileMailProperty.Delete();
                    }

                    MarshalWrapper.ReleaseComObject(userProperties);
                    MarshalWrapper.ReleaseComObject(shoudntOpenSendAndFileMailProperty);
                }
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        #endregion Doc and App members

        #region Functions

        private void InitializePanelViewModelsForExplorer(OutlookExplorer outlookExplorer)
        {
            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new object[] {outlookExplorer}
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                if (OutlookPanelsStateChecker.ArePanelsEnabled)
                {
                    var documentListPanel = GetDocumentListPanelForExplorer(outlookExplorer.Window);

                    if (documentListPanel != null)
                    {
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
                }
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        private void OnExplorersNewExplorer(Explorer explorer)
        {
            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new object[] {explorer}
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                if (FindOutlookExplorer(explorer) == null)
                {
                    var outlookExplorer = new OutlookExplorer(explorer,
                                                              GlobalEvents,
                                                              ExceptionLogger,
                                                              MarshalWrapper,
                                                              NdFileExplorerAdapter,
                                                              ribbon.AddIn,
                                                              Container.Resolve<OutlookRepositoryBrowserViewModel>(),
                                                              WebBrowserHelper);

                    InitializePanelViewModelsForExplorer(outlookExplorer);

                    outlookExplorer.Close += WrappedWindow_Close;

                    if (initializeUpdateViewHandlersOnNewWindow)
                    {
                        outlookExplorer.AddUpdateViewHandlers();
                    }

                    windows.Add(outlookExplorer);
                }
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        public void InitializeUpdateViewExplorerHandlers()
        {
            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new object[] { }
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                try
                {
                    windowsSemaphore.Wait();

                    foreach (var window in windows)
                    {
                        window.AddUpdateViewHandlers();
                    }

                    initializeUpdateViewHandlersOnNewWindow = true;
                }
                finally
                {
                    windowsSemaphore.Release();
                }
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        private void WrappedWindow_Close(object sender, EventArgs e)
        {
            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new[] {sender, e}
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                var wrapper = (OutlookExplorer)sender;
                wrapper.Close -= WrappedWindow_Close;

                windowsSemaphore.Wait();
                windows.Remove(wrapper);
                windowsSemaphore.Release();
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        private void OnInspectorCreated(Inspector inspector)
        {
            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new object[] {inspector}
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                CreateInspectorWrapper(inspector, MarshalWrapper, EmailHelper, OutlookDataHelper, GlobalEvents, ExceptionLogger, EmailAddressValidationHelper);
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        private static IInspectorWrapper CreateInspectorWrapper(Inspector inspector,
                                                                IMarshalWrapper marshalWrapper,
                                                                IEmailHelper emailHelper,
                                                                IOutlookDataHelper outlookDataHelper,
                                                                IEventStream globalEvents,
                                                                IExceptionLogger exceptionLogger,
                                                                IEmailAddressValidationHelper emailAddressValidationHelper)
        {
            IInspectorWrapper result = null;

            var callInformation = new CallInformation
                                  {
                                      Instance = null,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new object[]
                                                        {
                                                            inspector,
                                                            marshalWrapper,
                                                            emailHelper,
                                                            outlookDataHelper,
                                                            globalEvents,
                                                            exceptionLogger,
                                                            emailAddressValidationHelper
                                                        }
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                var wrapper =
                    InspectorWrapperFactory.Create(inspector,
                                                   exceptionLogger,
                                                   globalEvents,
                                                   ribbon.AddIn,
                                                   marshalWrapper);

                if (wrapper != null)
                {
                    var suggestiveLocationEmailAddress = SetSuggestiveLocationEmail(wrapper,
                                                                                    marshalWrapper,
                                                                                    emailHelper,
                                                                                    outlookDataHelper,
                                                                                    globalEvents,
                                                                                    exceptionLogger,
                                                                                    emailAddressValidationHelper);

                    wrapper.InspectorClosed += OnWrappedInspectorClosed;
                    inspectorWrappers.Add(wrapper.Id, wrapper);

                    globalEvents.Push(new ResetSuggestiveLocationsMessage(suggestiveLocationEmailAddress));
                }

                result = wrapper;
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, result);

            return result;
        }

        private static string SetSuggestiveLocationEmail(IInspectorWrapper inspectorWrapper,
                                                         IMarshalWrapper marshalWrapper,
                                                         IEmailHelper emailHelper,
                                                         IOutlookDataHelper outlookDataHelper,
                                                         IEventStream globalEvents,
                                                         IExceptionLogger exceptionLogger,
                                                         IEmailAddressValidationHelper emailAddressValidationHelper)
        {
            string returnResult = null;

            var callInformation = new CallInformation
                                  {
                                      Instance = null,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new object[]
                                                        {
                                                            inspectorWrapper,
                                                            marshalWrapper,
                                                            emailHelper,
                                                            outlookDataHelper,
                                                            globalEvents,
                                                            exceptionLogger,
                                                            emailAddressValidationHelper
                                                        }
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                object item = null;
                var result = string.Empty;

                try
                {
                    item = inspectorWrapper.Inspector.CurrentItem;
                    if (OutlookDocument.IsMessageItem(item))
                    {
                        var outlookDocument = new OutlookDocument(item,
                                                                  marshalWrapper,
                                                                  outlookDataHelper,
                                                                  emailHelper,
                                                                  exceptionLogger,
                                                                  emailAddressValidationHelper);

                        result = emailHelper.GetFirstSuggestedEmailAddressFromOutlookDocument(outlookDocument.OutlookMessageRecipientsInfo);

                        inspectorWrapper.EmailSubject = MailSubjectHelper.GetEmailNameWithoutExtension(outlookDocument.FileName);
                        inspectorWrapper.SuggestiveLocationEmail = result;
                    }
                }
                finally
                {
                    marshalWrapper.ReleaseComObject(item);
                }

                returnResult = result;
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, returnResult);

            return returnResult;
        }

        private static void OnWrappedInspectorClosed(object sender, WrapperEventArgs e)
        {
            var callInformation = new CallInformation
                                  {
                                      Instance = null,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new[] {sender, e}
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                if (sender is IInspectorWrapper wrapper)
                {
                    wrapper.InspectorClosed -= OnWrappedInspectorClosed;
                    inspectorWrappers.Remove(wrapper.Id);
                }
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        private static OutlookExplorer FindOutlookExplorer(object window)
        {
            OutlookExplorer result = null;

            var callInformation = new CallInformation
                                  {
                                      Instance = null,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new[] {window}
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                try
                {
                    windowsSemaphore.Wait();
                    result = windows.FirstOrDefault(explorer => explorer.Window == window);
                }
                finally
                {
                    windowsSemaphore.Release();
                }
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, result);

            return result;
        }

        public static OutlookExplorer FindOutlookExplorerByWindowHandle(IntPtr windowHandle)
        {
            OutlookExplorer result = null;

            var callInformation = new CallInformation
                                  {
                                      Instance = null,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new object[1]
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                try
                {
                    windowsSemaphore.Wait();
                    result = windows.FirstOrDefault(explorer => explorer.ExplorerWindowHandle == windowHandle);
                }
                finally
                {
                    windowsSemaphore.Release();
                }
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, result);

            return result;
        }

        public static void ResetSuggestiveLocationsForEmail(string emailAddress,
                                                            List<RecentLocationStorageInfo> suggestiveLocations)
        {
            var callInformation = new CallInformation
                                  {
                                      Instance = null,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new object[] {emailAddress, suggestiveLocations}
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                foreach (var wrapper in inspectorWrappers.Values.Where(i => emailAddress.Equals(i.SuggestiveLocationEmail, StringComparison.OrdinalIgnoreCase)))
                {
                    wrapper.SuggestiveLocations = suggestiveLocations;
                }
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        public static IInspectorWrapper FindWrappedInspectorForInspector(Inspector inspector,
                                                                         IMarshalWrapper marshalWrapper,
                                                                         IEmailHelper emailHelper,
                                                                         IOutlookDataHelper outlookDataHelper,
                                                                         IEventStream globalEvents,
                                                                         IExceptionLogger exceptionLogger,
                                                                         IEmailAddressValidationHelper emailAddressValidationHelper)
        {
            IInspectorWrapper returnResult = null;

            var callInformation = new CallInformation
                                  {
                                      Instance = null,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new object[]
                                                        {
                                                            inspector,
                                                            marshalWrapper,
                                                            emailHelper,
                                                            outlookDataHelper,
                                                            globalEvents,
                                                            exceptionLogger,
                                                            emailAddressValidationHelper
                                                        }
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                var result =
                    inspectorWrappers.Values.FirstOrDefault(inspectorWrapper => inspectorWrapper.Inspector == inspector);

                if (result == null)
                {
                    result = CreateInspectorWrapper(inspector, marshalWrapper, emailHelper, outlookDataHelper, globalEvents, exceptionLogger, emailAddressValidationHelper);
                }

                returnResult = result;
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, returnResult);

            return returnResult;
        }

        public static OutlookExplorer FindOutlookExplorerForExplorer(Explorer explorer)
        {
            OutlookExplorer result = null;

            var callInformation = new CallInformation
                                  {
                                      Instance = null,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new object[] {explorer}
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                try
                {
                    windowsSemaphore?.Wait();
                    result = windows?.FirstOrDefault(explorerItem => explorerItem.Window == explorer);
                }
                finally
                {
                    windowsSemaphore?.Release();
                }
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, result);

            return result;
        }

        private void AppEvents_OnQuit()
        {
            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new object[] { }
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                WebBrowserHelper?.Shutdown();
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        public void InvalidateControl(string controlId)
        {
            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new object[] {controlId}
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                if (RibbonUI != null)
                {
                    RibbonUI.InvalidateControl(controlId);
                }
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        #endregion Functions

        #region Document methods and events

        public event EventHandler<SaveDocumentEventArgs> DocumentClosing
        {
            add
            {
                var callInformation = new CallInformation
                                      {
                                          Instance = this,
                                          Method = MethodBase.GetCurrentMethod(),
                                          MethodArguments = new object[] {value}
                                      };

                try
                {
                    TraceLogCallDecorator.Value.OnEntry(callInformation);

                    var eventHandler = documentClosing;

                    EventHandler<SaveDocumentEventArgs> comparand;

                    do
                    {
                        comparand = eventHandler;
                        var handler = (EventHandler<SaveDocumentEventArgs>)Delegate.Combine(comparand, value);
                        eventHandler = Interlocked.CompareExchange(ref documentClosing, handler, comparand);
                    }
                    while (eventHandler != comparand);
                }
                catch (Exception ex)
                {
                    if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                    {
                        throw;
                    }
                }

                TraceLogCallDecorator.Value.OnExit(callInformation, null);
            }

            remove
            {
                var callInformation = new CallInformation
                                      {
                                          Instance = this,
                                          Method = MethodBase.GetCurrentMethod(),
                                          MethodArguments = new object[] {value}
                                      };

                try
                {
                    TraceLogCallDecorator.Value.OnEntry(callInformation);

                    var eventHandler = documentClosing;

                    EventHandler<SaveDocumentEventArgs> comparand;

                    do
                    {
                        comparand = eventHandler;
                        var handler = (EventHandler<SaveDocumentEventArgs>)Delegate.Remove(comparand, value);
                        eventHandler = Interlocked.CompareExchange(ref documentClosing, handler, comparand);
                    }
                    while (eventHandler != comparand);
                }
                catch (Exception ex)
                {
                    if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                    {
                        throw;
                    }
                }

                TraceLogCallDecorator.Value.OnExit(callInformation, null);
            }
        }

        public event EventHandler<DocumentEventArgs> DocumentOpen
        {
            add
            {
                var callInformation = new CallInformation
                                      {
                                          Instance = this,
                                          Method = MethodBase.GetCurrentMethod(),
                                          MethodArguments = new object[] {value}
                                      };

                try
                {
                    TraceLogCallDecorator.Value.OnEntry(callInformation);

                    var eventHandler = documentOpen;

                    EventHandler<DocumentEventArgs> comparand;

                    do
                    {
                        comparand = eventHandler;
                        var handler = (EventHandler<DocumentEventArgs>)Delegate.Combine(comparand, value);
                        eventHandler = Interlocked.CompareExchange(ref documentOpen, handler, comparand);
                    }
                    while (eventHandler != comparand);
                }
                catch (Exception ex)
                {
                    if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                    {
                        throw;
                    }
                }

                TraceLogCallDecorator.Value.OnExit(callInformation, null);
            }

            remove
            {
                var callInformation = new CallInformation
                                      {
                                          Instance = this,
                                          Method = MethodBase.GetCurrentMethod(),
                                          MethodArguments = new object[] {value}
                                      };

                try
                {
                    TraceLogCallDecorator.Value.OnEntry(callInformation);

                    var eventHandler = documentOpen;

                    EventHandler<DocumentEventArgs> comparand;

                    do
                    {
                        comparand = eventHandler;
                        var handler = (EventHandler<DocumentEventArgs>)Delegate.Remove(comparand, value);
                        eventHandler = Interlocked.CompareExchange(ref documentOpen, handler, comparand);
                    }
                    while (eventHandler != comparand);
                }
                catch (Exception ex)
                {
                    if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                    {
                        throw;
                    }
                }

                TraceLogCallDecorator.Value.OnExit(callInformation, null);
            }
        }

        public IDocument Open(string fileName, bool readOnly)
        {
            IDocument result = null;

            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new object[] {fileName, readOnly}
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                result = null;
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, result);

            return result;
        }

        public string SupportedFileTypesForOpen => throw new NotSupportedException();

        public IList<DocumentTypeFilterItem> SupportedFileTypesForSave => throw new NotSupportedException();

        public IDocument GetDocument(string localFileName)
        {
            IDocument result = null;

            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new object[] {localFileName}
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                result = null;
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, result);

            return result;
        }

        public IOfficeDocument GetActiveDocument()
        {
            IOfficeDocument result = null;

            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new object[] { }
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                result = null;
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, result);

            return result;
        }

        #endregion Document methods and events

        public bool IsAddInInitialized()
        {
            var result = false;

            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new object[] { }
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                result = isAddInInitialized;
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, result);

            return result;
        }

        #region VSTO generated code

        #region  Managed partially by the Visual Studio Tools for Office Runtime VSTO Add-in template

        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ThisAddIn(Factory factory, IServiceProvider serviceProvider) : base(factory, serviceProvider, "AddIn", "ThisAddIn") => Globals.Factory = factory;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [DebuggerNonUserCode]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [IgnoreAttribute]
        protected override void Initialize()
        {
            base.Initialize();

            Application = this.GetHostItem<Application>(typeof(Application), nameof(Application));

            Globals.ThisAddIn = this;

            // The add-in's container is built with its ribbon (CreateRibbonExtensibilityObject), and every traced member of this
            // class, RequestService first, takes its trace decorator from the current container: when there is none yet, the
            // ribbon is made here, before Office asks for it.
            if (InjectionContainer.Current == null)
            {
                CreateRibbonExtensibilityObject();
            }
            System.Windows.Forms.Application.EnableVisualStyles();
            InitializeCachedData();
            InitializeControls();
            InitializeComponents();
            InitializeData();
        }

        /// <summary>Contains code that should run after the <see cref="Initialize"/> method has finished running successfully.</summary>
        [DebuggerNonUserCode]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [IgnoreAttribute]
        protected override void FinishInitialization()
        {
            InternalStartup();
            this.OnStartup();
        }

        /// <summary>
        ///    Creates the data bindings managed by the Visual Studio Tools for Office runtime
        ///    for the host items present in this document.
        /// </summary>
        [DebuggerNonUserCode]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [IgnoreAttribute]
        protected override void InitializeDataBindings()
        {
            this.BeginInitialization();
            this.BindToData();
            this.EndInitialization();
        }

        [DebuggerNonUserCode]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [IgnoreAttribute]
        private void InitializeCachedData()
        {
            if (this.DataHost == null)
            {
                return;
            }

            if (this.DataHost.IsCacheInitialized)
            {
                this.DataHost.FillCachedData(this);
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [IgnoreAttribute]
        private void InitializeData() { }

        [DebuggerNonUserCode]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [IgnoreAttribute]
        private void BindToData() { }

        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [IgnoreAttribute]
        private void StartCaching(string MemberName) => this.DataHost.StartCaching(this, MemberName);

        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [IgnoreAttribute]
        private void StopCaching(string MemberName) => this.DataHost.StopCaching(this, MemberName);

        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [IgnoreAttribute]
        private bool IsCached(string MemberName) => this.DataHost.IsCached(this, MemberName);

        [DebuggerNonUserCode]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [IgnoreAttribute]
        private void BeginInitialization()
        {
            this.BeginInit();
            this.CustomTaskPanes.BeginInit();
        }

        [DebuggerNonUserCode]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [IgnoreAttribute]
        private void EndInitialization()
        {
            this.CustomTaskPanes.EndInit();
            this.EndInit();
        }

        [DebuggerNonUserCode]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [IgnoreAttribute]
        private void InitializeControls()
            => CustomTaskPanes = ((Microsoft.Office.Tools.Factory)Globals.Factory).CreateCustomTaskPaneCollection(null, null, "CustomTaskPanes", "CustomTaskPanes", this);

        [DebuggerNonUserCode]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [IgnoreAttribute]
        private void InitializeComponents() { }

        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [IgnoreAttribute]
        private bool NeedsFill(string MemberName) => this.DataHost.NeedsFill(this, MemberName);

        [DebuggerNonUserCode]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [IgnoreAttribute]
        protected override void OnShutdown()
        {
            CustomTaskPanes.Dispose();
            base.OnShutdown();
        }

        #endregion  Managed partially by the Visual Studio Tools for Office Runtime VSTO Add-in template

        [IgnoreAttribute]
        protected override IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            if (ribbonExtensibility != null)
            {
                return ribbonExtensibility;
            }

            var container = ContainerFactory.CreateContainer();

            InjectionContainer.ExtensibilityContainer = container;
            InjectionContainer.Current = container;

            var officeContainer = container;
            ribbon = new Ribbon(this,
                                officeContainer,
                                new RegistrationsComparer(),
                                new SimpleInjectorRegistrationFactory());

            ribbon.SetCultureFromSettings();

            ribbon.InitializeOutlookRibbonSettings();

            var initializationActions = new Dictionary<Type, Action<object>>
                                        {
                                            {
                                                typeof(OutlookAddIn),
                                                instance =>
                                                {
                                                    ribbon.AddIn =
                                                        (OutlookAddIn)instance;
                                                }
                                            },
                                            {
                                                typeof(IExceptionLogger),
                                                instance =>
                                                {
                                                    ribbon.ExceptionLogger =
                                                        (IExceptionLogger)instance;
                                                }
                                            },
                                            {
                                                typeof(IMarshalWrapper),
                                                instance =>
                                                {
                                                    ribbon.MarshalWrapper =
                                                        (IMarshalWrapper)instance;
                                                }
                                            },
                                            {
                                                typeof(IEventStream),
                                                instance =>
                                                {
                                                    ribbon.GlobalEvents =
                                                        (IEventStream)instance;
                                                }
                                            },
                                            {
                                                typeof(INdFileExplorerAdapter),
                                                instance =>
                                                {
                                                    ribbon.NdFileExplorerAdapter =
                                                        (INdFileExplorerAdapter)instance;
                                                }
                                            },
                                            {
                                                typeof(IEmailHelper),
                                                instance =>
                                                {
                                                    ribbon.EmailHelper = (IEmailHelper)instance;
                                                }
                                            },
                                            {
                                                typeof(ITaskFactoryHelper),
                                                instance =>
                                                {
                                                    ribbon.TaskFactoryHelper =
                                                        (ITaskFactoryHelper)instance;
                                                }
                                            },
                                            {
                                                typeof(IOutlookRibbonControlsInvalidationHelper),
                                                instance =>
                                                {
                                                    ribbon.OutlookRibbonControlsInvalidationHelper =
                                                        (IOutlookRibbonControlsInvalidationHelper)instance;
                                                }
                                            },
                                            {
                                                typeof(IOutlookDataHelper),
                                                instance =>
                                                {
                                                    ribbon.OutlookDataHelper =
                                                        (IOutlookDataHelper)instance;
                                                }
                                            },
                                            {
                                                typeof(IEchoingServiceAdapter),
                                                instance =>
                                                {
                                                    ribbon.EchoingServiceAdapter =
                                                        (IEchoingServiceAdapter)instance;
                                                }
                                            },
                                            {
                                                typeof(INotifyUploadFailedAdapter),
                                                instance =>
                                                {
                                                    ribbon.notifyUploadFailedAdapter =
                                                        (INotifyUploadFailedAdapter)instance;
                                                }
                                            },
                                            {
                                                typeof(IScheduler),
                                                instance =>
                                                {
                                                    ribbon.AsyncScheduler = (IScheduler)instance;
                                                }
                                            },
                                            {
                                                typeof(IEmailAddressValidationHelper),
                                                instance =>
                                                {
                                                    ribbon.EmailAddressValidationHelper =
                                                        (IEmailAddressValidationHelper)instance;
                                                }
                                            },
                                            {
                                                typeof(IOutlookSettingsAdapter),
                                                instance =>
                                                {
                                                    ribbon.OutlookSettingsAdapter =
                                                        (IOutlookSettingsAdapter)instance;
                                                }
                                            },
                                            {
                                                typeof(IInternetConnectionAdapter),
                                                instance =>
                                                {
                                                    ribbon.InternetConnectionAdapter =
                                                        (IInternetConnectionAdapter)instance;
                                                }
                                            },
                                        };

            officeContainer.BuildUp(initializationActions);

            initializationActions = new Dictionary<Type, Action<object>>
                                    {
                                        {
                                            typeof(IDialogFactory),
                                            instance =>
                                            {
                                                var callInformation = new CallInformation
                                                                      {
                                                                          Instance = this,
                                                                          Method = MethodBase.GetCurrentMethod(),
                                                                          MethodArguments = new[] {instance}
                                                                      };

                                                try
                                                {
                                                    TraceLogCallDecorator.Value.OnEntry(callInformation);
                                                    DialogFactory = (IDialogFactory)instance;
                                                }
                                                catch (Exception ex)
                                                {
                                                    if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                                                    {
                                                        throw;
                                                    }
                                                }

                                                TraceLogCallDecorator.Value.OnExit(callInformation, null);
                                            }
                                        },
                                        {
                                            typeof(IMarshalWrapper),
                                            instance =>
                                            {
                                                var callInformation = new CallInformation
                                                                      {
                                                                          Instance = this,
                                                                          Method = MethodBase.GetCurrentMethod(),
                                                                          MethodArguments = new[] {instance}
                                                                      };

                                                try
                                                {
                                                    TraceLogCallDecorator.Value.OnEntry(callInformation);
                                                    MarshalWrapper = (IMarshalWrapper)instance;
                                                }
                                                catch (Exception ex)
                                                {
                                                    if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                                                    {
                                                        throw;
                                                    }
                                                }

                                                TraceLogCallDecorator.Value.OnExit(callInformation, null);
                                            }
                                        },
                                        {
                                            typeof(IEmailHelper),
                                            instance =>
                                            {
                                                var callInformation = new CallInformation
                                                                      {
                                                                          Instance = this,
                                                                          Method = MethodBase.GetCurrentMethod(),
                                                                          MethodArguments = new[] {instance}
                                                                      };

                                                try
                                                {
                                                    TraceLogCallDecorator.Value.OnEntry(callInformation);
                                                    EmailHelper = (IEmailHelper)instance;
                                                }
                                                catch (Exception ex)
                                                {
                                                    if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                                                    {
                                                        throw;
                                                    }
                                                }

                                                TraceLogCallDecorator.Value.OnExit(callInformation, null);
                                            }
                                        },
                                        {
                                            typeof(IEventStream),
                                            instance =>
                                            {
                                                var callInformation = new CallInformation
                                                                      {
                                                                          Instance = this,
                                                                          Method = MethodBase.GetCurrentMethod(),
                                                                          MethodArguments = new[] {instance}
                                                                      };

                                                try
                                                {
                                                    TraceLogCallDecorator.Value.OnEntry(callInformation);
                                                    GlobalEvents = (IEventStream)instance;
                                                }
                                                catch (Exception ex)
                                                {
                                                    if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                                                    {
                                                        throw;
                                                    }
                                                }

                                                TraceLogCallDecorator.Value.OnExit(callInformation, null);
                                            }
                                        },
                                        {
                                            typeof(IOutlookDataHelper),
                                            instance =>
                                            {
                                                var callInformation = new CallInformation
                                                                      {
                                                                          Instance = this,
                                                                          Method = MethodBase.GetCurrentMethod(),
                                                                          MethodArguments = new[] {instance}
                                                                      };

                                                try
                                                {
                                                    TraceLogCallDecorator.Value.OnEntry(callInformation);
                                                    OutlookDataHelper = (IOutlookDataHelper)instance;
                                                }
                                                catch (Exception ex)
                                                {
                                                    if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                                                    {
                                                        throw;
                                                    }
                                                }

                                                TraceLogCallDecorator.Value.OnExit(callInformation, null);
                                            }
                                        },
                                        {
                                            typeof(IOfflineModeManager),
                                            instance =>
                                            {
                                                var callInformation = new CallInformation
                                                                      {
                                                                          Instance = this,
                                                                          Method = MethodBase.GetCurrentMethod(),
                                                                          MethodArguments = new[] {instance}
                                                                      };

                                                try
                                                {
                                                    TraceLogCallDecorator.Value.OnEntry(callInformation);
                                                    OfflineModeManager = (IOfflineModeManager)instance;
                                                }
                                                catch (Exception ex)
                                                {
                                                    if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                                                    {
                                                        throw;
                                                    }
                                                }

                                                TraceLogCallDecorator.Value.OnExit(callInformation, null);
                                            }
                                        },
                                        {
                                            typeof(IExceptionLogger),
                                            instance =>
                                            {
                                                var callInformation = new CallInformation
                                                                      {
                                                                          Instance = this,
                                                                          Method = MethodBase.GetCurrentMethod(),
                                                                          MethodArguments = new[] {instance}
                                                                      };

                                                try
                                                {
                                                    TraceLogCallDecorator.Value.OnEntry(callInformation);
                                                    ExceptionLogger = (IExceptionLogger)instance;
                                                }
                                                catch (Exception ex)
                                                {
                                                    if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                                                    {
                                                        throw;
                                                    }
                                                }

                                                TraceLogCallDecorator.Value.OnExit(callInformation, null);
                                            }
                                        },
                                        {
                                            typeof(IInjectionContainer),
                                            instance =>
                                            {
                                                var callInformation = new CallInformation
                                                                      {
                                                                          Instance = this,
                                                                          Method = MethodBase.GetCurrentMethod(),
                                                                          MethodArguments = new[] {instance}
                                                                      };

                                                try
                                                {
                                                    TraceLogCallDecorator.Value.OnEntry(callInformation);
                                                    Container = (IInjectionContainer)instance;
                                                }
                                                catch (Exception ex)
                                                {
                                                    if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                                                    {
                                                        throw;
                                                    }
                                                }

                                                TraceLogCallDecorator.Value.OnExit(callInformation, null);
                                            }
                                        },
                                        {
                                            typeof(IOutlookPanelsStateChecker),
                                            instance =>
                                            {
                                                var callInformation = new CallInformation
                                                                      {
                                                                          Instance = this,
                                                                          Method = MethodBase.GetCurrentMethod(),
                                                                          MethodArguments = new[] {instance}
                                                                      };

                                                try
                                                {
                                                    TraceLogCallDecorator.Value.OnEntry(callInformation);
                                                    OutlookPanelsStateChecker = (IOutlookPanelsStateChecker)instance;
                                                }
                                                catch (Exception ex)
                                                {
                                                    if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                                                    {
                                                        throw;
                                                    }
                                                }

                                                TraceLogCallDecorator.Value.OnExit(callInformation, null);
                                            }
                                        },
                                        {
                                            typeof(INdFileExplorerAdapter),
                                            instance =>
                                            {
                                                var callInformation = new CallInformation
                                                                      {
                                                                          Instance = this,
                                                                          Method = MethodBase.GetCurrentMethod(),
                                                                          MethodArguments = new[] {instance}
                                                                      };

                                                try
                                                {
                                                    TraceLogCallDecorator.Value.OnEntry(callInformation);
                                                    NdFileExplorerAdapter = (INdFileExplorerAdapter)instance;
                                                }
                                                catch (Exception ex)
                                                {
                                                    if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                                                    {
                                                        throw;
                                                    }
                                                }

                                                TraceLogCallDecorator.Value.OnExit(callInformation, null);
                                            }
                                        },
                                        {
                                            typeof(IAddinUtilities),
                                            instance =>
                                            {
                                                var callInformation = new CallInformation
                                                                      {
                                                                          Instance = this,
                                                                          Method = MethodBase.GetCurrentMethod(),
                                                                          MethodArguments = new[] {instance}
                                                                      };

                                                try
                                                {
                                                    TraceLogCallDecorator.Value.OnEntry(callInformation);
                                                    AddinUtilities = (IAddinUtilities)instance;
                                                }
                                                catch (Exception ex)
                                                {
                                                    if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                                                    {
                                                        throw;
                                                    }
                                                }

                                                TraceLogCallDecorator.Value.OnExit(callInformation, null);
                                            }
                                        },
                                        {
                                            typeof(IOutlookSettingsAdapter),
                                            instance =>
                                            {
                                                var callInformation = new CallInformation
                                                                      {
                                                                          Instance = this,
                                                                          Method = MethodBase.GetCurrentMethod(),
                                                                          MethodArguments = new[] {instance}
                                                                      };

                                                try
                                                {
                                                    TraceLogCallDecorator.Value.OnEntry(callInformation);
                                                    OutlookSettingsAdapter = (IOutlookSettingsAdapter)instance;
                                                }
                                                catch (Exception ex)
                                                {
                                                    if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                                                    {
                                                        throw;
                                                    }
                                                }

                                                TraceLogCallDecorator.Value.OnExit(callInformation, null);
                                            }
                                        },
                                        {
                                            typeof(IEmailAddressValidationHelper),
                                            instance =>
                                            {
                                                var callInformation = new CallInformation
                                                                      {
                                                                          Instance = this,
                                                                          Method = MethodBase.GetCurrentMethod(),
                                                                          MethodArguments = new[] {instance}
                                                                      };

                                                try
                                                {
                                                    TraceLogCallDecorator.Value.OnEntry(callInformation);
                                                    EmailAddressValidationHelper = (IEmailAddressValidationHelper)instance;
                                                }
                                                catch (Exception ex)
                                                {
                                                    if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                                                    {
                                                        throw;
                                                    }
                                                }

                                                TraceLogCallDecorator.Value.OnExit(callInformation, null);
                                            }
                                        },
                                        {
                                            typeof(IWebBrowserHelper),
                                            instance =>
                                            {
                                                var callInformation = new CallInformation
                                                                      {
                                                                          Instance = this,
                                                                          Method = MethodBase.GetCurrentMethod(),
                                                                          MethodArguments = new[] {instance}
                                                                      };

                                                try
                                                {
                                                    TraceLogCallDecorator.Value.OnEntry(callInformation);
                                                    WebBrowserHelper = (IWebBrowserHelper)instance;
                                                }
                                                catch (Exception ex)
                                                {
                                                    if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                                                    {
                                                        throw;
                                                    }
                                                }

                                                TraceLogCallDecorator.Value.OnExit(callInformation, null);
                                            }
                                        },
                                        {
                                            typeof(IRegistryAdapter),
                                            instance =>
                                            {
                                                var callInformation = new CallInformation
                                                                      {
                                                                          Instance = this,
                                                                          Method = MethodBase.GetCurrentMethod(),
                                                                          MethodArguments = new[] {instance}
                                                                      };

                                                try
                                                {
                                                    TraceLogCallDecorator.Value.OnEntry(callInformation);
                                                    RegistryAdapter = (IRegistryAdapter)instance;
                                                }
                                                catch (Exception ex)
                                                {
                                                    if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                                                    {
                                                        throw;
                                                    }
                                                }

                                                TraceLogCallDecorator.Value.OnExit(callInformation, null);
                                            }
                                        }
                                    };

            officeContainer.BuildUp(initializationActions);

            // As the client's start: the view models' UI work goes to Outlook's UI thread (the ribbon's), their errors to the log.
            new Presentation.RxExceptionHandler(ExceptionLogger).Initialize();

            if (!isCustomScalingEnabled.Value)
            {
                ribbon.Initialize();
                ribbon.InitializeGlobalMessageSubscriptions();
            }

            return ribbonExtensibility = ribbon;
        }

        protected override object RequestComAddInAutomationService()
        {
            object result = null;

            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new object[] { }
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                result = AddinUtilities;
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, result);

            return result;
        }

        private void Outlook_ItemSend(object item, ref bool cancel)
        {
            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new object[] {item, cancel}
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                var shouldOpenSendAndFile = false;

                try
                {
                    shouldOpenSendAndFile = ribbon.GetShouldOpenSendAndFileDialogForCurrentMail(item) && !OfflineModeManager.IsOfflineMode();
                }
                finally
                {
                    ClearEmailUserPropertiesBeforeSending(item);

                    if (!shouldOpenSendAndFile)
                    {
                        MarshalWrapper.ReleaseComObject(item);
                    }
                }

                if (shouldOpenSendAndFile)
                {
                    var saveSentMessageFolder = EmailHelper.GetSaveSentMessageFolder(item);

                    try
                    {
                        AddSubscription(saveSentMessageFolder, EmailHelper.GetEntryId(item));
                    }
                    finally
                    {
                        MarshalWrapper.ReleaseComObject(saveSentMessageFolder);
                    }

                    var relatedDocNameViaFilingIndicator = string.Empty;

                    var outlookDocument = new OutlookDocument(item,
                                                              MarshalWrapper,
                                                              OutlookDataHelper,
                                                              EmailHelper,
                                                              ExceptionLogger,
                                                              EmailAddressValidationHelper);

                    UserProperties userProperties = null;
                    UserProperty treatAsOutgoingProperty = null;
                    UserProperty shouldBeSavedToNdProperty = null;
                    UserProperty ndItemIdProperty = null;

                    try
                    {
                        relatedDocNameViaFilingIndicator = EmailHelper.GetFirstSuggestedEmailAddressFromOutlookDocument(outlookDocument.OutlookMessageRecipientsInfo, false);

                        using var sendAndFileViewModel = Container.Resolve<SendAndFileDialogViewModel>();

                        sendAndFileViewModel.Initialize(new SuggestedLocationsLoadingData(relatedDocNameViaFilingIndicator, ribbon.AddIn.RetainProfileAttributesMode.Value), outlookDocument.FileName, Guid.NewGuid().ToString("N"));

                        sendAndFileViewModel.LocationsManagementViewModel.SelectedLocationsViewModel.IsForNewDocument = true;

                        var dialogResult = DialogFactory.ShowDialog<SendAndFileWindow>(sendAndFileViewModel, false);

                        if (dialogResult == true)
                        {
                            if (sendAndFileViewModel.SendAndFileResult == SendAndFileDialogViewModel.SendAndFileUserChoice.SendAndFile)
                            {
                                userProperties = EmailHelper.GetUserPropertiesCollection(item);

                                if (userProperties != null)
                                {
                                    shouldBeSavedToNdProperty =
                                        EmailHelper.AddBooleanCustomUserPropertyToCollection(userProperties,
                                                                                             SHOULD_BE_SAVED_TO_ND_PROPERTY_NAME,
                                                                                             true);

                                    ndItemIdProperty =
                                        EmailHelper.AddStringCustomUserPropertyToCollection(userProperties,
                                                                                            ND_ITEM_ID_PROPERTY_NAME,
                                                                                            sendAndFileViewModel.AssignedOutlookItemId);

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
                    finally
                    {
                        outlookDocument.Dispose();
                        MarshalWrapper.ReleaseComObject(treatAsOutgoingProperty);
                        MarshalWrapper.ReleaseComObject(ndItemIdProperty);
                        MarshalWrapper.ReleaseComObject(shouldBeSavedToNdProperty);
                        MarshalWrapper.ReleaseComObject(userProperties);
                    }
                }
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        private void RemoveSubscriptionForItem(string itemEntryId)
        {
            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new object[] {itemEntryId}
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                subscriptionsSemaphore.Wait();

                try
                {
                    var info = subscriptions.FirstOrDefault(subscription => subscription.EntriesIdsToProcess.Contains(itemEntryId));

                    if (info != null)
                    {
                        info.EntriesIdsToProcess.Remove(itemEntryId);

                        if (!info.EntriesIdsToProcess.Any())
                        {
                            var itemAddEventInfo = new ComAwareEventInfo(typeof(ItemsEvents_Event), "ItemAdd");

                            itemAddEventInfo.RemoveEventHandler(info.Items, info.ItemAddHandler);

                            MarshalWrapper.ReleaseComObject(info.Items);
                            subscriptions.Remove(info);
                        }
                    }
                }
                finally
                {
                    subscriptionsSemaphore.Release();
                }
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        private void TrySaveEmail(object item)
        {
            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new[] {item}
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                var shouldBeSavedToNdProperty = EmailHelper.GetCustomUserPropertyFromMail(item, SHOULD_BE_SAVED_TO_ND_PROPERTY_NAME);

                if (shouldBeSavedToNdProperty != null)
                {
                    var ndItemIdProperty = EmailHelper.GetCustomUserPropertyFromMail(item, ND_ITEM_ID_PROPERTY_NAME);

                    if (ndItemIdProperty != null)
                    {
                        ribbon.AddIn.SaveEmail(item,
                                               ndItemIdProperty,
                                               shouldBeSavedToNdProperty,
                                               () => { RemoveSubscriptionForItem(EmailHelper.GetEntryId(item)); });
                    }
                }
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        public void ClearEmailSavingDataUserProperties(object email)
        {
            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new[] {email}
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                bool successfullyRemovedNdProperty = false;

                if (successfullyRemovedNdProperty | ClearUserPropertyIfExists(email, SHOULD_BE_SAVED_TO_ND_PROPERTY_NAME) | ClearUserPropertyIfExists(email, ND_ITEM_ID_PROPERTY_NAME)) // shouldBeSaved should go first
                {
                    EmailHelper.SaveMessageItem(email);
                }
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        public void ClearEmailUserPropertiesBeforeSending(object email)
        {
            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new[] {email}
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                bool successfullyRemoved = false;

                successfullyRemoved |= ClearUserPropertyIfExists(email, SHOULDNT_OPEN_SEND_AND_FILE_MAIL_USER_PROPERTY);

                if (!successfullyRemoved)
                {
                    successfullyRemoved |= ClearUserPropertyIfExists(email, ribbon.SHOULD_OPEN_SEND_AND_FILE_MAIL_USER_PROPERTY);
                    successfullyRemoved |= ClearUserPropertyIfExists(email, "NdLocation");
                }

                if (successfullyRemoved)
                {
                    EmailHelper.SaveMessageItem(email);
                }
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        public bool ClearUserPropertyIfExists(object email, string propertyName)
        {
            var result = false;

            var callInformation = new CallInformation
                                  {
                                      Instance = this,
                                      Method = MethodBase.GetCurrentMethod(),
                                      MethodArguments = new[] {email, propertyName}
                                  };

            try
            {
                TraceLogCallDecorator.Value.OnEntry(callInformation);

                UserProperty property = null;

                try
                {
                    property = EmailHelper.GetCustomUserPropertyFromMail(email, propertyName);

                    if (property != null)
                    {
                        property.Delete();
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
                finally
                {
                    MarshalWrapper.ReleaseComObject(property);
                }
            }
            catch (Exception ex)
            {
                if (!TraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            TraceLogCallDecorator.Value.OnExit(callInformation, result);

            return result;
        }

        #endregion VSTO generated code
    }
}
