using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ZentaNor.Client.OutlookAddIn.Interfaces;
using ZentaNor.Decorators.Contract.DecoratorFactories;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using OutlookUtilities = ZentaNor.EmailManagement.OutlookUtilities;

namespace ZentaNor.Client.OutlookAddIn
{
    /// <summary>
    /// Represents the Outlook add-in.
    /// </summary>
    /// <seealso cref="Microsoft.Office.Tools.AddInBase" />
    [Microsoft.VisualStudio.Tools.Applications.Runtime.StartupObjectAttribute(0)]
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name="FullTrust")]
    public sealed partial class ThisAddIn :
        Microsoft.Office.Tools.Outlook.OutlookAddInBase,
        ZentaNor.Client.AddIn.IOfficeApplication, ZentaNor.Client.Common.Contracts.Interfaces.IMultiDocumentApplication
    {
        private void FormsManager_OnInitialize()
        {
            FormsManager.OnError += FormsManager_OnError;
            FormsManager.ADXNavigationPaneShow += NavigationPaneShow;
            FormsManager.GetServiceContainerControlType = () => typeof(LocalizedControlControl);

            #region Outlook Panels Initialization
            // Creating the form item for the ADXOlFormsCollectionItem object, which will represent your wizard pane.
            NavigationTreePanelItem = new ObroVik.OL.ADXOlFormsCollectionItem();
            //Setting the Explorer Layouts(s), when your form should be available.
            NavigationTreePanelItem.ExplorerLayout = ObroVik.OL.ADXOlExplorerLayout.NavigationPane;
            //setting the explorer types
            NavigationTreePanelItem.ExplorerItemTypes = ObroVik.OL.ADXOlExplorerItemTypes.AllItems;
            NavigationTreePanelItem.InspectorMode = ObroVik.OL.ADXOlInspectorMode.Editor;
            //Specifies the default appearance of the navigation pane when it is opened for the first time.
            NavigationTreePanelItem.DefaultRegionState = ObroVik.OL.ADXRegionState.Normal;
            //Specifies whether the form just created should display the header within the view or not. 
            NavigationTreePanelItem.AlwaysShowHeader = true;
            //Specifies whether it's possible to drag-and-drop items onto the navigation pane.
            NavigationTreePanelItem.IsDragDropAllowed = false;
            //Applies the Outlook theme to its background.
            NavigationTreePanelItem.UseOfficeThemeForBackground = true;
            //Specifies which form must be hosted as the navigation pane. Note that this form must inherit its class from the System.Windows.Forms.UserControl by Microsoft Windows Forms or by Microsoft WPF UserControl.
            NavigationTreePanelItem.FormClassName = typeof(OutlookPanels.NavigationTreePanel).FullName;
            //Specifies the caching strategy to apply
            NavigationTreePanelItem.Cached = ObroVik.OL.ADXOlCachingStrategy.PerExplorer;
            NavigationTreePanelItem.IsMinimizedStateAllowed = true;
            NavigationTreePanelItem.IsHiddenStateAllowed = false;
            NavigationTreePanelItem.Enabled = OutlookPanelsStateChecker.ArePanelsEnabled;
            //Finally, we add this item to the wizard's collection.
            FormsManager.Items.Add(NavigationTreePanelItem);

            // Creating the second form item.
            DocumentListPanelItem = new ObroVik.OL.ADXOlFormsCollectionItem();
            DocumentListPanelItem.ExplorerLayout = ObroVik.OL.ADXOlExplorerLayout.NormalWide;
            DocumentListPanelItem.ExplorerItemTypes = ObroVik.OL.ADXOlExplorerItemTypes.AllItems;
            DocumentListPanelItem.InspectorMode = ObroVik.OL.ADXOlInspectorMode.Editor;
            DocumentListPanelItem.DefaultRegionState = ObroVik.OL.ADXRegionState.Normal;
            DocumentListPanelItem.AlwaysShowHeader = true;
            DocumentListPanelItem.UseOfficeThemeForBackground = true;
            DocumentListPanelItem.FormClassName = typeof(OutlookPanels.DocumentListPanel).FullName;
            DocumentListPanelItem.IsHiddenStateAllowed = false;
            DocumentListPanelItem.IsMinimizedStateAllowed = false;
            DocumentListPanelItem.IsDragDropAllowed = false;
            DocumentListPanelItem.Cached = ObroVik.OL.ADXOlCachingStrategy.PerExplorer;
            DocumentListPanelItem.Enabled = OutlookPanelsStateChecker.ArePanelsEnabled;
            FormsManager.Items.Add(DocumentListPanelItem);

            //Creating the third form item.
            DocumentPreviewPanelItem = new ObroVik.OL.ADXOlFormsCollectionItem();
            DocumentPreviewPanelItem.ExplorerLayout = ObroVik.OL.ADXOlExplorerLayout.NormalTask;
            DocumentPreviewPanelItem.ExplorerItemTypes = ObroVik.OL.ADXOlExplorerItemTypes.AllItems;
            DocumentPreviewPanelItem.IsHiddenStateAllowed = true;
            DocumentPreviewPanelItem.IsNormalStateAllowed = true;
            DocumentPreviewPanelItem.DefaultRegionState = ObroVik.OL.ADXRegionState.Normal;
            DocumentPreviewPanelItem.UseOfficeThemeForBackground = true;
            DocumentPreviewPanelItem.FormClassName = typeof(OutlookPanels.DocumentPreviewPanel).FullName;
            DocumentPreviewPanelItem.Cached = ObroVik.OL.ADXOlCachingStrategy.PerExplorer;
            DocumentPreviewPanelItem.IsDragDropAllowed = false;
            DocumentPreviewPanelItem.Enabled = OutlookPanelsStateChecker.ArePanelsEnabled;
            FormsManager.Items.Add(DocumentPreviewPanelItem);
            #endregion
        }

        private void NavigationPaneShow(object sender, ObroVik.OL.NavigationPaneShowEventArgs args)
        {
            try
            {
                var explorer = FindOutlookExplorerByWindowHandle(args.ExplorerWindowHandle);
                if (explorer != null)
                {
                    var wizardPanel = GetNavigationTreePanelForExplorer(explorer.Window);
                    if (wizardPanel != null)
                    {
                        explorer.InitializeNavigationTreePanel(wizardPanel);
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionLogger.Log(exception, true, false);
            }
        }

        public OutlookPanels.NavigationTreePanel GetNavigationTreePanelForExplorer(object explorer)
        {
            return NavigationTreePanelItem.GetForm(explorer) as OutlookPanels.NavigationTreePanel;
        }

        public OutlookPanels.DocumentListPanel GetDocumentListPanelForExplorer(object explorer)
        {
            return DocumentListPanelItem.GetForm(explorer) as OutlookPanels.DocumentListPanel;
        }

        public OutlookPanels.DocumentPreviewPanel GetDocumentPreviewPanelForExplorer(object explorer)
        {
            return DocumentPreviewPanelItem.GetForm(explorer) as OutlookPanels.DocumentPreviewPanel;
        }

        /// <summary>
        /// An event handler for the FormsManager errors.
        /// </summary>
        private void FormsManager_OnError(object sender, ObroVik.OL.ErrorEventArgs args)
        {
            ExceptionLogger.Log(args.Exception, true, false);
        }

        protected override object RequestService(Guid serviceGuid)
        {
            if (serviceGuid == typeof(Microsoft.Office.Core.ICustomTaskPaneConsumer).GUID)
                return ObroVik.OL.CTPFactoryGettingTaskPane.Instance;

            return base.RequestService(serviceGuid);
        }

        private void RegistryMonitor_Error(object sender, ErrorEventArgs e)
        {
            ExceptionLogger.Log(e.GetException(), true, false);
        }

        private void OnRegistryChanged(object sender, EventArgs e)
        {
            bool? oldValue = ribbon.AddIn.IsClassinRibbonView;

            bool wasEnabled = Convert.ToBoolean(RegistryAdapter.GetValue<int?>(Microsoft.Win32.RegistryHive.CurrentUser, String.Format(PreferencesRegistryPath, majorOfficeVersion), EnableSingleLineRibbonRegProperty, false));
            ribbon.AddIn.IsClassinRibbonView = wasEnabled == false;

            var newValue = ribbon.AddIn.IsClassinRibbonView;
            if (oldValue != newValue)
            {
                ribbon.InvalidateSaveGroups();
            }
        }

        private void SystemEvents_OnSessionEnding(object sender, Microsoft.Win32.SessionEndingEventArgs e)
        {
            WebBrowserHelper?.Shutdown();
            Microsoft.Win32.SystemEvents.SessionEnding -= SystemEvents_OnSessionEnding;
        }

        private void EventLogEntryWritten(object sender, System.Diagnostics.EntryWrittenEventArgs e)
        {
            if (e.Entry.InstanceId == 1073741869L)
            {
                Task.Run(() =>
                         {
                             var explorer = windows.FirstOrDefault();
                             if (explorer?.SplunkEventsPublisher is {} splunkEventsPublisher)
                             {
                                 string message = Common.Converters.EventLogConverter.GetBootTimeForApplication(e.Entry.Message, Common.Contracts.Enums.OfficeApplicationType.Outlook);
                                 splunkEventsPublisher.LogAddinLoadTime(
                                     Common.Contracts.Models.Splunk.TargetProcessInfo.GetSnapshot(),
                                     new Common.Contracts.Models.Splunk.AddinLoadTimeContent
                                     {
                                         EventLog = message,
                                         Application = nameof(Common.Contracts.Enums.OfficeApplicationType.Outlook)
                                     });
                             }

                             EventLog.EntryWritten -= EventLogEntryWritten;
                             EventLog.Dispose();
                         });

            }
        }

        private void CheckFoldersForFilingEmails(Redemption.rdoDefaultFolders eFolder)
        {
            Redemption.RDOStores? storesToCheck = null;
            List<object> objectToDispose = new List<object>();
            try
            {
                var outlookSession = OutlookUtilities.GetCurrentOutlookRdoSession();
                objectToDispose.Add(outlookSession);
                var searchMode = OutlookSettingsAdapter.GetFilterMode();
                var itemsCountToIterate = OutlookSettingsAdapter.GetItemsCountToIterate();
                var maxAge = OutlookSettingsAdapter.GetMaxAge();
                DateTime? filterDate = (DateTime.Now.AddDays(-maxAge));
                storesToCheck = outlookSession.Stores;
                objectToDispose.Add(storesToCheck);
                var storesEnumerator = storesToCheck.GetEnumerator();
                while (Common.Helpers.ComRetryLaterInterceptionBehavior.Retry(() => storesEnumerator.MoveNext()))
                {
                    List<object> objectsToDispose = new List<object>();
                    var curStore = (Redemption.RDOStore)storesEnumerator.Current;
                    objectsToDispose.Add(curStore);
                    var folderToCheck = (Redemption.RDOFolder2)curStore.GetDefaultFolder(eFolder);
                    objectsToDispose.Add(folderToCheck);
                    CheckFolderForFilingEmails(objectsToDispose, eFolder, folderToCheck, searchMode, itemsCountToIterate, filterDate);
                }
            }
            catch (Exception exc)
            {
                ExceptionLogger.Log(exc, true, false);
            }
            finally
            {
                MarshalWrapper.ReleaseComObjects(objectToDispose);
                objectToDispose.Clear();
            }
        }

        private void CheckFolderForFilingEmails(List<object> objectToDispose, Redemption.rdoDefaultFolders eFolder, Redemption.RDOFolder2 folderToCheck,
            OutlookFilterMode searchMode, int? maxItemsCount, DateTime? filterDate)
        {
            Redemption.RDOFolderField? ndItemIdDefinedProperty = null;
            try
            {
                var itemsToCheck = folderToCheck.Items;
                objectToDispose.Add(itemsToCheck);
                var outlookNameSpace = OutlookDataHelper.GetOutlookApplicationSession();
                objectToDispose.Add(outlookNameSpace);
                var result = FilterFolderItems(itemsToCheck, folderToCheck, objectToDispose, eFolder == Redemption.rdoDefaultFolders.olFolderOutbox ? OutlookFilterMode.Find : searchMode, maxItemsCount, filterDate, out ndItemIdDefinedProperty);
                if (eFolder == Redemption.rdoDefaultFolders.olFolderOutbox)
                {
                    foreach (var r in result)
                    {
                        var folder = EmailHelper.GetSaveSentMessageFolder(r.Mail);
                        try
                        {
                            AddSubscription(folder, r.NdItemId);
                        }
                        catch (Exception ex)
                        {
                            ExceptionLogger.Log(ex, true, false);
                            MarshalWrapper.ReleaseComObject(r.Mail);
                        }
                        finally
                        {
                            MarshalWrapper.ReleaseComObject(folder);
                        }
                    }
                }
                else if (eFolder == Redemption.rdoDefaultFolders.olFolderSentMail)
                {
                    foreach (var r in result)
                    {
                        object? olItem = null;
                        try
                        {
                            if (r.IsEncrypted)
                            {
                                TrySaveEmailRdo(r.Mail);
                            }
                            else
                            {
                                olItem = outlookNameSpace.GetItemFromID(r.Mail.EntryID);
                                TrySaveEmail(olItem);
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionLogger.Log(ex, true, false);
                            MarshalWrapper.ReleaseComObject(r.Mail);
                            MarshalWrapper.ReleaseComObject(olItem);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionLogger.Log(exc, true, false);
            }
            finally
            {
                if (ndItemIdDefinedProperty != null)
                {
                    ndItemIdDefinedProperty.Delete();
                }

                MarshalWrapper.ReleaseComObjects(objectToDispose);
                objectToDispose.Clear();
            }
        }

        private IEnumerable<FilterResult> FilterFolderItems(Redemption.RDOItems itemsToCheck, Redemption.RDOFolder2 folderToCheck, List<object> objectToDispose,
            OutlookFilterMode searchMode, int? maxItemsCount, DateTime? filterDate, out Redemption.RDOFolderField? ndItemIdDefinedProperty )
        {
            ndItemIdDefinedProperty = null;
            var itemsToCount = maxItemsCount ?? itemsToCheck.Count;
            if (itemsToCount > itemsToCheck.Count)
            {
                itemsToCount = itemsToCheck.Count;
            }
            var idsFromDb = NdFileExplorerAdapter.GetIdsOfEmailsToSave();

            if (idsFromDb == null || !idsFromDb.Any())
            {
                return new List<FilterResult>();
            }

            var filter = filterDate != null
                ? String.Format("{0} And (CreationTime >='{1:yyyy-MM-dd hh:mm:ss:zzz}')", NdItemIdNotNullFilter, filterDate.Value)
                : NdItemIdNotNullFilter;

            List<FilterResult> filterResult = new List<FilterResult>();
            switch (searchMode)
            {
                case OutlookFilterMode.Restrict:
                    {
                        var folderFields = folderToCheck.FolderFields;
                        objectToDispose.Add(folderFields);
                        ndItemIdDefinedProperty = folderFields.Add(NdItemIdPropertyName, Redemption.rdoUserPropertyType.rdoString);
                        objectToDispose.Add(ndItemIdDefinedProperty);
                        foreach (var objItem in itemsToCheck.Restrict(filter).OfType<Redemption.RDOMail>())
                        {
                            if (CheckNdItemId(objItem, idsFromDb, out string ndItemId))
                            {
                                filterResult.Add(new FilterResult { Mail = objItem, IsEncrypted = OutlookUtilities.IsEncryptedItem(objItem.EntryID), NdItemId = ndItemId });
                            }
                        }
                    }
                    break;
                case OutlookFilterMode.Find:
                    {
                        var folderFields = folderToCheck.FolderFields;
                        objectToDispose.Add(folderFields);
                        ndItemIdDefinedProperty = folderFields.Add(NdItemIdPropertyName, Redemption.rdoUserPropertyType.rdoString);
                        objectToDispose.Add(ndItemIdDefinedProperty);
                        Redemption.RDOMail? objItem;
                        for (objItem = itemsToCheck.Find(filter); objItem != null; objItem = itemsToCheck.FindNext())
                        {
                            if (CheckNdItemId(objItem, idsFromDb, out string ndItemId))
                            {
                                filterResult.Add(new FilterResult { Mail = objItem, IsEncrypted = OutlookUtilities.IsEncryptedItem(objItem.EntryID), NdItemId = ndItemId });
                            }
                        }
                    }
                    break;
                case OutlookFilterMode.Iterate:
                    {
                        var newMailCount = 0;
                        var iterCount = 0;
                        for (var curItemId = itemsToCount; curItemId >= 1; curItemId--)
                        {
                            newMailCount = curItemId;
                            var mailItem = itemsToCheck[curItemId];
                            objectToDispose.Add(mailItem);
                            if (CheckItem(mailItem, filterDate, idsFromDb, out bool stopCycle, out string ndItemId))
                            {
                                objectToDispose.Remove(mailItem);
                                filterResult.Add(new FilterResult { Mail = mailItem, IsEncrypted = OutlookUtilities.IsEncryptedItem(mailItem.EntryID), NdItemId = ndItemId });
                            }

                            if (stopCycle)
                            {
                                break;
                            }

                            iterCount++;
                        }

                        for (var i = 1; i < newMailCount; i++)
                        {
                            if (iterCount >= itemsToCount) break;

                            var mailItem = itemsToCheck[i];
                            objectToDispose.Add(mailItem);
                            if (CheckItem(mailItem, filterDate, idsFromDb, out bool stopCycle, out string ndItemId))
                            {
                                objectToDispose.Remove(mailItem);
                                filterResult.Add(new FilterResult { Mail = mailItem, IsEncrypted = OutlookUtilities.IsEncryptedItem(mailItem.EntryID), NdItemId = ndItemId });
                            }

                            if (stopCycle)
                            {
                                break;

                            }

                            iterCount++;
                        }
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return filterResult;
        }


        private bool CheckItem(Redemption.RDOMail? mailItem, DateTime? filterDate, List<string> idsFromDb, out bool stopCycle, out string? ndItemId)
        {
            stopCycle = false;
            ndItemId = null;
            if (mailItem != null)
            {
                if (filterDate?.CompareTo(mailItem.SentOn) > 0)
                {
                    stopCycle = true;
                    return false;
                }

                if (CheckNdItemId(mailItem, idsFromDb, out ndItemId))
                {
                    return true;
                }
            }

            return false;
        }

        private bool CheckNdItemId(Redemption.RDOMail emailObject, List<string>? idsFromDb, out string? ndItemId)
        {
            ndItemId = emailObject.Fields[NdItemIdMapiSchemaName] as string;
            return idsFromDb?.Contains(ndItemId) == true;
        }

        private void CallSendWithoutSendAndFile(Microsoft.Office.Interop.Outlook.MailItem email)
        {
            bool propertySet = false;
            try
            {
                if (email != null)
                {
                    propertySet = OutlookUtilities.SetMapiCustomProperty(email, ShouldNotOpenSendAndFileMailMapiSchemaName, true);
                    email.Send();
                }
            }
            finally
            {
                if (propertySet)
                    OutlookUtilities.DeleteMapiCustomProperty(email, ShouldNotOpenSendAndFileMailMapiSchemaName);
            }
        }

        private void InitializePanelViewModelsForExplorer(OutlookExplorer outlookExplorer)
        {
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

        private void OnExplorersNewExplorer(Microsoft.Office.Interop.Outlook.Explorer explorer)
        {
            if (FindOutlookExplorer(explorer) == null)
            {
                var wrapWindow = new OutlookExplorer(explorer,
                    GlobalEvents,
                    ExceptionLogger,
                    MarshalWrapper,
                    NdFileExplorerAdapter,
                    ribbon.AddIn,
                    Container.Resolve<Presentation.ViewModels.OutlookRepositoryBrowserViewModel>(),
                    WebBrowserHelper,
                    EmailAttachmentsRegistrationHelper,
                    EmailHelper,
                    EchoingServiceAdapter,
                    SendAndFileRegistrationHelper,
                    OutlookDataHelper,
                    EmailAddressValidationHelper);

                InitializePanelViewModelsForExplorer(wrapWindow);

                wrapWindow.Close += WrappedWindow_Close;

                if (initializeUpdateViewHandlersOnNewWindow)
                {
                    wrapWindow.AddUpdateViewHandlers();
                }

                windows.Add(wrapWindow);
            }
        }

        private static OutlookExplorer? FindOutlookExplorer(Object window)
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

        public static OutlookExplorer? FindOutlookExplorerByWindowHandle(nint windowHandle)
        {
            try
            {
                windowsSemaphore.Wait();
                return windows.FirstOrDefault(explorer => explorer.ExplorerWindowHandle == windowHandle);
            }
            finally
            {
                windowsSemaphore.Release();
            }
        }

        public static void ResetSuggestiveLocationsForEmail(string emailAddress, List<Common.Contracts.Models.RecentLocationStorageInfo> suggestiveLocations)
        {
            foreach (var inspector in inspectorWrappers.Values.Where(i => emailAddress.Equals(i.SuggestiveLocationEmail, StringComparison.OrdinalIgnoreCase)))
            {
                inspector.SuggestiveLocations = suggestiveLocations;
            }
        }

        public static InspectorWrappers.IInspectorWrapper FindWrappedInspectorForInspector(
            Microsoft.Office.Interop.Outlook.Inspector inspector,
            Common.Contracts.Interfaces.IMarshalWrapper marshalWrapper,
            IEmailHelper emailHelper,
            IOutlookDataHelper outlookDataHelper,
            OutlookUtilities.IOutlookUtilities outlookUtilities,
            Common.Contracts.netfx.System.Reactive.IEventStream globalEvents,
            Common.Contracts.Interfaces.IExceptionLogger exceptionLogger,
            IEmailAddressValidationHelper emailAddressValidationHelper,
            Common.Contracts.Interfaces.IEmailAttachmentsRegistrationHelper emailAttachmentsRegistrationHelper,
            Common.Contracts.Interfaces.IEchoingServiceAdapter echoingServiceAdapter,
            IDecryptedEmailsManager decryptedEmailsManager,
            ISendAndFileRegistrationHelper sendAndFileRegistrationHelper
            )
        {
            var inspectorWrapper = inspectorWrappers.Values
                .FirstOrDefault(inspectorWrapper => inspectorWrapper.Inspector == inspector);

            if (inspectorWrapper == null)
            {
                inspectorWrapper = CreateInspectorWrapper(inspector, marshalWrapper, emailHelper, outlookDataHelper, outlookUtilities, globalEvents, exceptionLogger, emailAddressValidationHelper, emailAttachmentsRegistrationHelper, echoingServiceAdapter, decryptedEmailsManager, sendAndFileRegistrationHelper);
            }
            return inspectorWrapper;
        }

        public static OutlookExplorer? FindOutlookExplorerForExplorer(Microsoft.Office.Interop.Outlook.Explorer explorer)
        {
            try
            {
                windowsSemaphore?.Wait();
                return windows?.FirstOrDefault(inspectorWrapper => inspectorWrapper.Window == explorer);
            }
            finally
            {
                windowsSemaphore?.Release();
            }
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

        private void WrappedWindow_Close(object? sender, EventArgs e)
        {
            var wrappedWindow = (OutlookExplorer)sender;
            wrappedWindow.Close -= WrappedWindow_Close;
            windowsSemaphore.Wait();
            windows.Remove(wrappedWindow);
            windowsSemaphore.Release();
        }

        private void OnInspectorCreated(Microsoft.Office.Interop.Outlook.Inspector inspector)
        {
            CreateInspectorWrapper(inspector, MarshalWrapper, EmailHelper, OutlookDataHelper, OutlookUtilities, GlobalEvents, ExceptionLogger, EmailAddressValidationHelper, EmailAttachmentsRegistrationHelper, EchoingServiceAdapter, DecryptedEmailsManager, SendAndFileRegistrationHelper);
        }

        private static InspectorWrappers.IInspectorWrapper CreateInspectorWrapper(
                                    Microsoft.Office.Interop.Outlook.Inspector inspector,
                                    Common.Contracts.Interfaces.IMarshalWrapper marshalWrapper,
                                    IEmailHelper emailHelper,
                                    IOutlookDataHelper outlookDataHelper,
                                    OutlookUtilities.IOutlookUtilities outlookUtilities,
                                    Common.Contracts.netfx.System.Reactive.IEventStream globalEvents,
                                    Common.Contracts.Interfaces.IExceptionLogger exceptionLogger,
                                    IEmailAddressValidationHelper emailAddressValidationHelper,
                                    Common.Contracts.Interfaces.IEmailAttachmentsRegistrationHelper emailAttachmentsRegistrationHelper,
                                    Common.Contracts.Interfaces.IEchoingServiceAdapter echoingServiceAdapter,
                                    IDecryptedEmailsManager decryptedEmailsManager,
                                    ISendAndFileRegistrationHelper sendAndFileRegistrationHelper
            )
        {
            var inspectorWrapper = InspectorWrappers.InspectorWrapperFactory.Create(inspector, exceptionLogger, globalEvents, ribbon.AddIn, marshalWrapper, emailAttachmentsRegistrationHelper);

            if (inspectorWrapper != null)
            {
                var mailItem = inspector.CurrentItem;
                string ndItemId = Guid.NewGuid().ToString("N");
                var shouldPromptSendAndFile = emailHelper.SetNdItemIdForNewEmail(mailItem, ndItemId);

                if (shouldPromptSendAndFile && echoingServiceAdapter.GetPromptFileEmails())
                {
                    sendAndFileRegistrationHelper.RegisterEmailForPrompt(ndItemId);
                }

                string suggestiveLocationEmail = SetSuggestiveLocationEmail(inspectorWrapper, marshalWrapper, emailHelper, outlookDataHelper, outlookUtilities, globalEvents, exceptionLogger, emailAddressValidationHelper, echoingServiceAdapter, decryptedEmailsManager);
                inspectorWrapper.InspectorClosed += OnWrappedInspectorClosed;
                inspectorWrappers.Add(inspectorWrapper.Id, inspectorWrapper);
                globalEvents.Push(new Common.Contracts.Models.Messages.ResetSuggestiveLocationsMessage(suggestiveLocationEmail));

            }

            return inspectorWrapper;
        }

        private static string SetSuggestiveLocationEmail(
            InspectorWrappers.IInspectorWrapper inspectorWrapper,
            Common.Contracts.Interfaces.IMarshalWrapper marshalWrapper,
            ZentaNor.Client.OutlookAddIn.Interfaces.IEmailHelper emailHelper,
            ZentaNor.Client.OutlookAddIn.Interfaces.IOutlookDataHelper outlookDataHelper,
            OutlookUtilities.IOutlookUtilities outlookUtilities,
            Common.Contracts.netfx.System.Reactive.IEventStream globalEvents,
            Common.Contracts.Interfaces.IExceptionLogger exceptionLogger,
            IEmailAddressValidationHelper emailAddressValidationHelper,
            Common.Contracts.Interfaces.IEchoingServiceAdapter echoingServiceAdapter,
            IDecryptedEmailsManager decryptedEmailsManager
            )
        {
            object? outlookMailItem = null;
            string suggestedEmail = string.Empty;

            try
            {
                outlookMailItem = inspectorWrapper.Inspector.CurrentItem;
                if (OutlookDocument.IsMessageItem(outlookMailItem))
                {
                    var outlookDocument = new OutlookDocument(
                        outlookMailItem,
                        marshalWrapper,
                        outlookDataHelper,
                        outlookUtilities,
                        emailHelper,
                        exceptionLogger,
                        emailAddressValidationHelper,
                        echoingServiceAdapter,
                        decryptedEmailsManager);

                    suggestedEmail = emailHelper.GetFirstSuggestedEmailAddressFromOutlookDocument(outlookDocument.OutlookMessageRecipientsInfo);
                    inspectorWrapper.EmailSubject = Presentation.Tools.MailSubjectHelper.GetEmailNameWithoutExtension(outlookDocument.FileName);
                    inspectorWrapper.SuggestiveLocationEmail = suggestedEmail;
                }
                return suggestedEmail;
            }
            finally
            {
                marshalWrapper.ReleaseComObject(outlookMailItem);
            }
        }

        private static void OnWrappedInspectorClosed(object? sender, InspectorWrappers.WrapperEventArgs e)
        {
            if (sender is InspectorWrappers.IInspectorWrapper inspectorWrapper)
            {
                inspectorWrapper.InspectorClosed -= OnWrappedInspectorClosed;
                inspectorWrappers.Remove(inspectorWrapper.Id);
            }
        }

        private void AppEvents_OnQuit()
        {
            WebBrowserHelper?.Shutdown();
        }

        public void InvalidateControl(string? controlId)
        {
            if (RibbonUI != null)
            {
                RibbonUI.InvalidateControl(controlId);
            }
        }

        /// <summary>
        /// Creates the ribbon.
        /// </summary>
        /// <returns>Ribbon implementation.</returns>
        [DecoratorAddin.Attributes.IgnoreAttribute()]
        protected override Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            var container = ContainerFactory.CreateContainer();

            Common.Contracts.Infrastructure.InjectionContainer.ExtensibilityContainer = container;
            Common.Contracts.Infrastructure.InjectionContainer.Current = container;
            DecoratorsInjectionContainer.Current = container;

            ribbon = new Ribbon(this, container, new RegistrationsComparer(), new SimpleInjectorRegistrationFactory());
            ribbon.SetCultureFromSettings();
            ribbon.InitializeOutlookRibbonSettings();

            SimpleInjectorExtension.BuildUp(container, new Dictionary<Type, Action<object>>
            {
                { typeof(OutlookAddIn), instance => { ribbon.AddIn = (OutlookAddIn) instance; } },
                { typeof(Common.Contracts.Interfaces.IExceptionLogger), instance => { ribbon.ExceptionLogger = (Common.Contracts.Interfaces.IExceptionLogger) instance; } },
                { typeof(Common.Contracts.Interfaces.IMarshalWrapper), instance => { ribbon.MarshalWrapper = (Common.Contracts.Interfaces.IMarshalWrapper) instance; } },
                { typeof(Common.Contracts.netfx.System.Reactive.IEventStream), instance => { ribbon.GlobalEvents = (Common.Contracts.netfx.System.Reactive.IEventStream) instance; } },
                { typeof(Common.Contracts.Interfaces.INdFileExplorerAdapter), instance => { ribbon.NdFileExplorerAdapter = (Common.Contracts.Interfaces.INdFileExplorerAdapter) instance; } },
                { typeof(IEmailHelper), instance => { ribbon.EmailHelper = (IEmailHelper) instance; } },
                { typeof(OutlookUtilities.IOutlookUtilitiesFactory), instance => { ribbon.OutlookUtilities = ((OutlookUtilities.IOutlookUtilitiesFactory)instance).OutlookUtilitiesInstance; } },
                { typeof(Common.Contracts.Interfaces.ITaskFactoryHelper), instance => { ribbon.TaskFactoryHelper = (Common.Contracts.Interfaces.ITaskFactoryHelper) instance; } },
                { typeof(IOutlookRibbonControlsInvalidationHelper), instance => { ribbon.OutlookRibbonControlsInvalidationHelper = (IOutlookRibbonControlsInvalidationHelper) instance; } },
                { typeof(IOutlookDataHelper), instance => { ribbon.OutlookDataHelper = (IOutlookDataHelper) instance; } },
                { typeof(Common.Contracts.Interfaces.IEchoingServiceAdapter), instance => { ribbon.EchoingServiceAdapter = (Common.Contracts.Interfaces.IEchoingServiceAdapter) instance; } },
                { typeof(Common.Contracts.Interfaces.INotifyUploadFailedAdapter), instance => { ribbon.notifyUploadFailedAdapter = (Common.Contracts.Interfaces.INotifyUploadFailedAdapter) instance; }  },
                { typeof(System.Reactive.Concurrency.IScheduler), instance => { ribbon.AsyncScheduler = (System.Reactive.Concurrency.IScheduler) instance; }  },
                { typeof(IEmailAddressValidationHelper), instance => { ribbon.EmailAddressValidationHelper = (IEmailAddressValidationHelper) instance; }  },
                { typeof(IOutlookSettingsAdapter), instance => { ribbon.OutlookSettingsAdapter = (IOutlookSettingsAdapter) instance; }  },
                { typeof(Common.Contracts.Interfaces.IInternetConnectionAdapter), instance => { ribbon.InternetConnectionAdapter = (Common.Contracts.Interfaces.IInternetConnectionAdapter) instance; }  },
                { typeof(Common.Contracts.Interfaces.IEmailAttachmentsRegistrationHelper), instance => { ribbon.EmailAttachmentsRegistrationHelper = (Common.Contracts.Interfaces.IEmailAttachmentsRegistrationHelper) instance; }  },
                { typeof(IDecryptedEmailsManager), instance => { ribbon.DecryptedEmailsManager = (IDecryptedEmailsManager)instance; }  },
                { typeof(ISendAndFileRegistrationHelper), instance => { ribbon.SendAndFileRegistrationHelper = (ISendAndFileRegistrationHelper)instance; }  },
            });

            SimpleInjectorExtension.BuildUp(container, new Dictionary<Type, Action<object>>
            {
                { typeof(Common.Contracts.Interfaces.IDialogFactory), instance => { DialogFactory = (Common.Contracts.Interfaces.IDialogFactory) instance; } },
                { typeof(Common.Contracts.Interfaces.IMarshalWrapper), instance => { MarshalWrapper = (Common.Contracts.Interfaces.IMarshalWrapper) instance; } },
                { typeof(IEmailHelper), instance => { EmailHelper = (IEmailHelper) instance; } },
                { typeof(Common.Contracts.netfx.System.Reactive.IEventStream), instance => { GlobalEvents = (Common.Contracts.netfx.System.Reactive.IEventStream) instance; } },
                { typeof(IOutlookDataHelper), instance => { OutlookDataHelper = (IOutlookDataHelper) instance; } },
                { typeof(Common.Contracts.Interfaces.IPlatformConnectionStateProvider), instance => { PlatformConnectionStateProvider = (Common.Contracts.Interfaces.IPlatformConnectionStateProvider) instance; } },
                { typeof(Common.Contracts.Interfaces.IExceptionLogger), instance => { ExceptionLogger = (Common.Contracts.Interfaces.IExceptionLogger) instance; } },
                { typeof(IInjectionContainer), instance => { Container = (IInjectionContainer) instance; } },
                { typeof(IOutlookPanelsStateChecker), instance => { OutlookPanelsStateChecker = (IOutlookPanelsStateChecker) instance; } },
                { typeof(Common.Contracts.Interfaces.INdFileExplorerAdapter), instance => { NdFileExplorerAdapter = (Common.Contracts.Interfaces.INdFileExplorerAdapter) instance; } },
                { typeof(IAddinUtilities), instance => { AddinUtilities = (IAddinUtilities) instance; } },
                { typeof(IOutlookSettingsAdapter), instance => { OutlookSettingsAdapter = (IOutlookSettingsAdapter) instance; } },
                { typeof(IEmailAddressValidationHelper), instance => { EmailAddressValidationHelper = (IEmailAddressValidationHelper) instance; } },
                { typeof(Common.Contracts.Interfaces.IWebBrowserHelper), instance => { WebBrowserHelper = (Common.Contracts.Interfaces.IWebBrowserHelper) instance; } },
                { typeof(Common.Contracts.Interfaces.IRegistryAdapter), instance => { RegistryAdapter = (Common.Contracts.Interfaces.IRegistryAdapter) instance; } },
                { typeof(Common.Contracts.Interfaces.IEmailAttachmentsRegistrationHelper), instance => { EmailAttachmentsRegistrationHelper = (Common.Contracts.Interfaces.IEmailAttachmentsRegistrationHelper) instance; } },
                { typeof(Common.Contracts.Interfaces.IEchoingServiceAdapter), instance => { EchoingServiceAdapter = (Common.Contracts.Interfaces.IEchoingServiceAdapter) instance; } },
                { typeof(OutlookUtilities.IOutlookUtilitiesFactory), instance => { OutlookUtilities = ((OutlookUtilities.IOutlookUtilitiesFactory)instance).OutlookUtilitiesInstance; } },
                { typeof(EmailManagement.FilingIndicator.IFilingIndicatorManager), instance => { FilingIndicatorManager = (EmailManagement.FilingIndicator.IFilingIndicatorManager)instance; } },
                { typeof(IDecryptedEmailsManager), instance => { DecryptedEmailsManager = (IDecryptedEmailsManager)instance; } },
                { typeof(ISendAndFileRegistrationHelper), instance => { SendAndFileRegistrationHelper = (ISendAndFileRegistrationHelper)instance; } },
            });

            if (!isCustomScalingEnabled.Value)
            {
                ribbon.Initialize();
                ribbon.InitializeGlobalMessageSubscriptions();
            }

            return ribbon;
        }

        /// <summary>
        /// Backs the automation interface IComAddInAutomation that is exposed through Office's COM Add-In interface.
        /// </summary>
        /// <returns>
        /// An instance of the class you want to expose through IComAddInAutomation.
        /// </returns>
        protected override object RequestComAddInAutomationService()
        {
            return this.AddinUtilities;
        }

        private void Outlook_ItemSend(object item, ref bool cancel)
        {
            bool shouldPromptSendAndFile = false;
            string currentItemId = string.Empty;
            try
            {
                CopyAppointmentDataToMeetingIfNeeded(item);
                shouldPromptSendAndFile = ribbon.GetShouldOpenSendAndFileDialogForCurrentMail(item, out currentItemId)
                    && !PlatformConnectionStateProvider.IsIntegrationDisabled();
                if (!shouldPromptSendAndFile)
                {
                    return;
                }
            }
            finally
            {
                if (!string.IsNullOrEmpty(currentItemId))
                {
                    NdFileExplorerAdapter.DeleteEmailLocationsMetadata(currentItemId);
                }
                ClearEmailUserPropertiesBeforeSending(item);
                if (!EchoingServiceAdapter.GetPromptFileEmails())
                {
                    SendAndFileRegistrationHelper.UnregisterEmailForPrompt(currentItemId);
                }
                if (!shouldPromptSendAndFile)
                {
                    MarshalWrapper.ReleaseComObject(item);
                }
            }

            string suggestedEmail = string.Empty;
            var document = new OutlookDocument(
                item,
                MarshalWrapper,
                OutlookDataHelper,
                OutlookUtilities,
                EmailHelper,
                ExceptionLogger,
                EmailAddressValidationHelper,
                EchoingServiceAdapter,
                DecryptedEmailsManager);

            var folder = EmailHelper.GetSaveSentMessageFolder(item);
            try
            {
                AddSubscription(folder, currentItemId);
            }
            finally
            {
                MarshalWrapper.ReleaseComObject(folder);
            }
            try
            {
                suggestedEmail = EmailHelper.GetFirstSuggestedEmailAddressFromOutlookDocument(document.OutlookMessageRecipientsInfo, false);

                using (var viewModel = Container.Resolve<Presentation.ViewModels.SendAndFileDialogViewModel>())
                {
                    viewModel.Initialize(
                                new Presentation.Infrastructure.SuggestedLocationsLoadingData(
                                    suggestedEmail,
                                    ribbon.AddIn.RetainProfileAttributesMode.Value),
                                document.FileName,
                                currentItemId);
                    viewModel.LocationsManagementViewModel.SelectedLocationsViewModel.IsForNewDocument = true;

                    var dialogResult = DialogFactory.ShowDialog<Presentation.Views.SendAndFileWindow>(viewModel);
                    if (dialogResult == true)
                    {
                        if (viewModel.SendAndFileResult == Presentation.ViewModels.SendAndFileDialogViewModel.SendAndFileUserChoice.SaveToZentaNor)
                        {
                            GlobalEvents.Push(new Messages.SavingProcessInitializedMessage(
                                new List<IOutlookDocumentForSaving> {document},
                                viewModel.LocationsManagementViewModel?.SelectedLocationsViewModel?.SelectedLocations?.Select(i=>i.Model)?.ToList()));
                        }
                        else
                        {
                            RemoveSubscriptionForItem(currentItemId);
                        }
                    }
                    else if (!viewModel.IsForceClosed)
                    {
                        RemoveSubscriptionForItem(currentItemId);
                        cancel = true;
                    }
                    if (EchoingServiceAdapter.GetPromptFileEmails())
                    {
                        if (viewModel.SendAndFileResult == Presentation.ViewModels.SendAndFileDialogViewModel.SendAndFileUserChoice.CancelCurrentEmailOperation
                            || viewModel.SendAndFileResult == Presentation.ViewModels.SendAndFileDialogViewModel.SendAndFileUserChoice.SaveToZentaNor)
                        {
                            SendAndFileRegistrationHelper.UnregisterEmailForPrompt(currentItemId);
                        }
                    }
                }
            }
            finally
            {
                document.Dispose();
            }
        }

        private void CopyAppointmentDataToMeetingIfNeeded(object item)
        {
            Microsoft.Office.Interop.Outlook.MeetingItem? meeting = null;
            Microsoft.Office.Interop.Outlook.AppointmentItem? appointment = null;
            try
            {
                meeting = item as Microsoft.Office.Interop.Outlook.MeetingItem;
                appointment = meeting?.GetAssociatedAppointment(false);
                if (meeting == null || appointment == null)
                {
                    return;
                }

                OutlookUtilities.CopyMapiCustomProperties(appointment, meeting, internalDataMapiProperties);
            }
            catch (Exception exception)
            {
                ExceptionLogger.Log(exception, true, false);
            }
            finally
            {
                MarshalWrapper.ReleaseComObject(appointment);
            }
        }

        private void RemoveSubscriptionForItem(string? ndItemId)
        {
            subscriptionsSemaphore.Wait();
            try
            {
                var subscriptionInfo = subscriptions.FirstOrDefault(info => info.ItemIdsToProcess.Contains(ndItemId));
                if (subscriptionInfo != null)
                {
                    subscriptionInfo.ItemIdsToProcess.Remove(ndItemId);
                    if (!subscriptionInfo.ItemIdsToProcess.Any())
                    {
                        subscriptions.Remove(subscriptionInfo);
                        subscriptionInfo.Dispose();
                    }
                }
            }
            finally
            {
                subscriptionsSemaphore.Release();
            }
        }

        private void RdoItemsItemAdd(Redemption.RDOMail item)
        {
            if (OutlookUtilities.IsEncryptedItem(item.EntryID))
            {
                TrySaveEmailRdo(item);
            }
            else
            {
                var outlookNameSpace = OutlookDataHelper.GetOutlookApplicationSession();
                try
                    {
                        var olItem = outlookNameSpace.GetItemFromID(item.EntryID);
                        TrySaveEmail(olItem);
                    }
                    finally
                    {
                        MarshalWrapper.ReleaseComObject(outlookNameSpace);
                    }
            }
        }


        private void TrySaveEmailRdo(Redemption.RDOMail rdoMail)
        {
            var entryId = rdoMail.EntryID;
            var idsFromDb = NdFileExplorerAdapter.GetIdsOfEmailsToSave();
            var ndItemId = rdoMail.Fields[NdItemIdMapiSchemaName] as string;
            if (ndItemId != null && idsFromDb.Contains(ndItemId))
            {
                ribbon.AddIn.SaveEmailRdo(rdoMail, ndItemId, () => { RemoveSubscriptionForItem(ndItemId); });
            }
        }

        private void TrySaveEmail(object item)
        {
            var idsFromDb = NdFileExplorerAdapter.GetIdsOfEmailsToSave();
            var ndItemId = OutlookUtilities.GetMapiCustomProperty<string>(item, NdItemIdMapiSchemaName);
            if (ndItemId != null && idsFromDb.Contains(ndItemId))
            {
                ribbon.AddIn.SaveEmail(item, ndItemId, () => { RemoveSubscriptionForItem(ndItemId); });
            }
        }

        public void ClearEmailUserPropertiesBeforeSending(object email)
        {
            bool userPropsCleared = false;
            userPropsCleared |= OutlookUtilities.DeleteMapiCustomProperty(email, ShouldNotOpenSendAndFileMailMapiSchemaName);
            if (!userPropsCleared)
            {
                userPropsCleared |= OutlookUtilities.DeleteCustomProperty(email, "NdLocation");
            }

            if (userPropsCleared)
            {
                EmailHelper.SaveMessageItem(email);
            }
        }

        /// <summary>
        /// Represents the event handler(s) for the document closing.
        /// </summary>
        public event EventHandler<Common.Contracts.Models.SaveDocumentEventArgs> DocumentClosing;
        /// <summary>
        /// Represents the event handler(s) for the document open.
        /// </summary>
        public event EventHandler<Common.Contracts.Models.DocumentEventArgs> DocumentOpen;

        public Common.Contracts.Interfaces.IDocument? Open(string fileName, bool readOnly)
        {
            return null;
        }

        public string SupportedFileTypesForOpen => throw new NotSupportedException();
        public IList<Common.Contracts.Models.DocumentTypeFilterItem> SupportedFileTypesForSave => throw new NotSupportedException();

        public Common.Contracts.Interfaces.IDocument? GetDocument(string localFileName)
        {
            return null;
        }

        public AddIn.IOfficeDocument? GetActiveDocument()
        {
            return null;
        }

        public string Name => outlookApplication.Name;
        public Common.Contracts.Enums.OfficeVersions OfficeVersion => officeVersion.Value;
        public Common.Contracts.Models.DocumentTypeFilterItem? DefaultSaveFormat => null;
        public Common.Contracts.Enums.OfficeApplications OfficeApplication => Common.Contracts.Enums.OfficeApplications.Outlook;
        public Dictionary<string, string> CompatibilityConvertedFormats => throw new NotSupportedException();
        public bool IsAddInInitialized() => isAddInInitialized;

        static ThisAddIn()
        {
            environmentHelper = new Lazy<Common.Contracts.Interfaces.IEnvironmentHelper>(
                () => Common.Contracts.Infrastructure.InjectionContainer.Current.Resolve<Common.Contracts.Interfaces.IEnvironmentHelper>());
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public ThisAddIn(Microsoft.Office.Tools.Outlook.Factory factory, IServiceProvider serviceProvider) :
            base(factory, serviceProvider, "AddIn", "ThisAddIn")
        {
            FoldersToCheck = new[] { Redemption.rdoDefaultFolders.olFolderOutbox, Redemption.rdoDefaultFolders.olFolderSentMail };
            internalDataMapiProperties = new[]
            {
                ShouldNotOpenSendAndFileMailMapiSchemaName,
                NdItemIdMapiSchemaName,
                "http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/NdAttachmentsInfo"
            };
            officeVersion = new Lazy<Common.Contracts.Enums.OfficeVersions>(() => AddIn.AddInHelper.GetOfficeVersion(Globals.ThisAddIn.Application.Version));
            isCustomScalingEnabled = new Lazy<bool>(Presentation.Tools.DpiScaling.DpiScalingNativeMethods.CheckCustomScalingIsEnabled);
            missing = Type.Missing;
            Globals.Factory = factory;
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [DecoratorAddin.Attributes.IgnoreAttribute()]
        protected override void Initialize()
        {
            base.Initialize();
            this.Application = this.GetHostItem<Microsoft.Office.Interop.Outlook.Application>(typeof(Microsoft.Office.Interop.Outlook.Application), "Application");
            Globals.ThisAddIn = this;
            global::System.Windows.Forms.Application.EnableVisualStyles();
            this.InitializeCachedData();
            this.InitializeControls();
            this.InitializeComponents();
            this.InitializeData();
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [DecoratorAddin.Attributes.IgnoreAttribute()]
        protected override void FinishInitialization()
        {
            this.InternalStartup();
            this.OnStartup();
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [DecoratorAddin.Attributes.IgnoreAttribute()]
        protected override void InitializeDataBindings()
        {
            this.BeginInitialization();
            this.BindToData();
            this.EndInitialization();
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [DecoratorAddin.Attributes.IgnoreAttribute()]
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

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [DecoratorAddin.Attributes.IgnoreAttribute()]
        private void InitializeData()
        {
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [DecoratorAddin.Attributes.IgnoreAttribute()]
        private void BindToData()
        {
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        [DecoratorAddin.Attributes.IgnoreAttribute()]
        private void StartCaching(string MemberName)
        {
            this.DataHost.StartCaching(this, MemberName);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        [DecoratorAddin.Attributes.IgnoreAttribute()]
        private void StopCaching(string MemberName)
        {
            this.DataHost.StopCaching(this, MemberName);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        [DecoratorAddin.Attributes.IgnoreAttribute()]
        private bool IsCached(string MemberName)
        {
            return this.DataHost.IsCached(this, MemberName);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [DecoratorAddin.Attributes.IgnoreAttribute()]
        private void BeginInitialization()
        {
            this.BeginInit();
            this.CustomTaskPanes.BeginInit();
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [DecoratorAddin.Attributes.IgnoreAttribute()]
        private void EndInitialization()
        {
            this.CustomTaskPanes.EndInit();
            this.EndInit();
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [DecoratorAddin.Attributes.IgnoreAttribute()]
        private void InitializeControls()
        {
            this.CustomTaskPanes = Globals.Factory.CreateCustomTaskPaneCollection(null, null, "CustomTaskPanes", "CustomTaskPanes", this);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [DecoratorAddin.Attributes.IgnoreAttribute()]
        private void InitializeComponents()
        {
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        [DecoratorAddin.Attributes.IgnoreAttribute()]
        private bool NeedsFill(string MemberName)
        {
            return this.DataHost.NeedsFill(this, MemberName);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [DecoratorAddin.Attributes.IgnoreAttribute()]
        protected override void OnShutdown()
        {
            this.CustomTaskPanes.Dispose();
            base.OnShutdown();
        }
    }
}
