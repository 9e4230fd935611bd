/*
 * Shows two kinds of container-picking dialogs, one for several locations and one for a single
 * location with optional file name and profile attributes, and reports what the user chose. Each
 * Show method resets its stored result object, then does the work on a background task: it
 * authenticates, resolves a view model from the container, opens the window through the dialog
 * factory and turns the selection into a result. The outcome is passed to a Populate method, which
 * may raise an event and then fills whichever object the matching field holds at that moment.
 * Callers can subscribe to the events or poll the Check methods after calling Show.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ReactiveUI;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.Extensibility.Helpers;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.COM;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Decorators.Contract;

namespace ZentaNor.Client.Extensibility
{
    public class ContainersDialogProxy4 : Common.Contracts.AutorizationContextBase, IContainersDialogProxy4
    {
        #region Private fields

        private readonly AsyncEventHelper asyncEventHelper;
        private readonly ITaskFactoryHelper taskFactoryHelper;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IInjectionContainer container;
        private readonly IExtensibilityDialogFactory dialogFactory;
        private readonly ICabinetManagementAdapter cabinetManagementAdapter;
        private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
        private readonly IZentaNorAdapter documentsAdapter;

        /// <summary>
        /// Replaced on each ShowMultipleSelectionDialog2 call and returned as is by
        /// CheckMultipleSelectionDialogResult2.
        /// </summary>
        private IMultipleSelectionDialogResult multipleSelectionDialogResult;

        /// <summary>
        /// Replaced on each ShowExtendedContainerSelectionDialog2 call and returned by
        /// CheckExtendedContainerSelectionDialogResult2.
        /// </summary>
        private IExtendedContainerSelectionResult extendedContainerSelectionResult;

        #endregion


        #region Constructors
        /// <summary>
        /// Stores the dependencies; offlineModeManager goes only to the base class.
        /// </summary>
        public ContainersDialogProxy4(INdFileExplorerAdapter ndFileExplorerAdapter,
            ICabinetManagementAdapter cabinetManagementAdapter,
            IExtensibilityDialogFactory dialogFactory,
            IInjectionContainer container,
            IExceptionLogger exceptionLogger,
            ITaskFactoryHelper taskFactoryHelper,
            AsyncEventHelper asyncEventHelper,
            IZentaNorAdapter documentsAdapter,
            IOfflineModeManager offlineModeManager)
            : base(offlineModeManager)
        {
            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
            this.cabinetManagementAdapter = cabinetManagementAdapter;
            this.dialogFactory = dialogFactory;
            this.container = container;
            this.exceptionLogger = exceptionLogger;
            this.taskFactoryHelper = taskFactoryHelper;
            this.asyncEventHelper = asyncEventHelper;
            this.documentsAdapter = documentsAdapter;
        }
        #endregion

        /// <summary>
        /// Returns as soon as the task is started. The outcome arrives later through
        /// MultipleSelectionDialog2ResultEvent (when raiseEvent is true) and through the object
        /// returned by CheckMultipleSelectionDialogResult2.
        /// </summary>
        [JournalMethod]
        public void ShowMultipleSelectionDialog2(
            [JournalParameter(Name = "cabinet")]string cabinetToNavigateId,
            IIntegerCollection notSelectableContainers,
            IStringCollection filterByCabinets,
            [JournalParameter(Name = "get profile attributes")] bool getCabinetProfileAttributes = false,
            string title = "Select locations",
            string mainButtonCaption = "Ok",
            [JournalParameter(Name = "parent window")] object parentWindowHandle = null,
            [JournalParameter]bool hideCollabSpaces = false,
            bool raiseEvent = true)
        {
            // The parent handle is checked on the calling thread, before the background task
            // starts.
            var handle = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
            // A new result object is set before the task starts, so polling right after this call
            // never returns the previous call's result.
            multipleSelectionDialogResult = new MultipleSelectionDialogResult();
            taskFactoryHelper.StartNew(() =>
            {
                // If authentication fails, the callback reports that operation result with no
                // locations, and the task ends without showing a dialog.
                if (!TryAuthenticate(
                    operationResult => PopulateMultipleContainerSelectionDialogResult(operationResult, null, raiseEvent), true, handle))
                    return;
                cabinetToNavigateId = cabinetToNavigateId.Trim();
                // The view model is disposed only after the loop below has read SelectedLocations
                // from it.
                using (var viewModel = container.Resolve<MultipleContainerSelectionDialogViewModel>())
                {
                    viewModel.Initialize(null, cabinetToNavigateId, notSelectableContainers, filterByCabinets, getCabinetProfileAttributes, title, mainButtonCaption);
                    // With hideCollabSpaces set, both collaboration-space item types are hidden
                    // from the tree; otherwise the ignore list is cleared to null.
                    viewModel.LocationsManagementViewModel.NavigationSelectableTreeViewModel.ItemTypesToIgnore = hideCollabSpaces ? new List<StorageItemType>() { StorageItemType.CollaborationSpaces, StorageItemType.CollaborationSpace } : null;
                    // The dialog's result is unwrapped through NullCheck; when that yields false,
                    // the Cancelled branch runs.
                    if (dialogFactory.ShowDialog<MultipleContainerSelectionDialogWindow>(handle, viewModel).NullCheck(i => i.Value))
                    {
                        var result = new LocationInfoCollection();
                        foreach (var location in viewModel.SelectedLocations)
                        {
                            // CabinetId comes from the location's parent cabinet in the tree.
                            // Failing that, it asks the cabinet adapter and blocks this background
                            // thread on .Result. If both give nothing, CabinetId stays null.
                            var locationInfo = new LocationInfo
                            {
                                ContainerId = location.Location.Id,
                                CabinetId = location.Location.GetParentCabinet()?.Id ?? cabinetManagementAdapter.GetItemInfo(location.Location.Model.Id, location.Location.Model.ItemType).Result?.OwnerInfo.Cabinet,
                                ProfileAttributes = ToExtensibilityProfileAttributes(location.ProfileAttributes),
                                ContainerPath = PathGeneratorHelper.ConvertPathItemsToSolidPath(PathGeneratorHelper.GetCurrentElementLocation(location.Location.GetParentLine(), viewModel.LocationsManagementViewModel.NavigationSelectableTreeViewModel, ndFileExplorerAdapter,
                                    (string)null))
                            };
                            result.Add(locationInfo);
                        }
                        // Reported as Successful even when SelectedLocations is empty; the
                        // collection is then empty rather than null.
                        PopulateMultipleContainerSelectionDialogResult(ExtensibilityResult.Successful, result, raiseEvent);
                    }
                    else
                    {
                        PopulateMultipleContainerSelectionDialogResult(ExtensibilityResult.Cancelled, null, raiseEvent);
                    }
                }
            }, e =>
            {
                // Any exception from the work above is logged first and then reported as
                // InternalError with no locations.
                exceptionLogger.Log(e, true);
                PopulateMultipleContainerSelectionDialogResult(ExtensibilityResult.InternalError, null, raiseEvent);
            });
        }

        /// <summary>
        /// Returns null until ShowMultipleSelectionDialog2 has been called once.
        /// </summary>
        public IMultipleSelectionDialogResult CheckMultipleSelectionDialogResult2() => multipleSelectionDialogResult;

        /// <summary>
        /// Same flow as ShowMultipleSelectionDialog2 for a single container. The result also
        /// carries the chosen path, cabinet, container id, an optional file name and optional
        /// profile attributes.
        /// </summary>
        [JournalMethod]
        public void ShowExtendedContainerSelectionDialog2(string dialogTitle,
            string selectButtonCaption,
            [JournalParameter(Name = "cabinet")] string cabinetId = null,
            IProfileAttributesCollection attributes = null,
            [JournalParameter(Name = "allow cabinet selection")]bool allowCabinetSelection = true,
            [JournalParameter(Name = "show file name editor")]bool showFileNameEditor = false,
            [JournalParameter(Name = "document name")] string initialFileName = null,
            [JournalParameter(Name = "navigation path")] string initialNavigationPath = null,
            bool showProfileAttributes = true,
            [JournalParameter(Name = "parent window")] object parentWindowHandle = null,
            [JournalParameter]bool hideCollabSpaces = false,
            bool raiseEvent = true)
        {
            var handle = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
            extendedContainerSelectionResult = new ExtendedContainerSelectionResult();
            taskFactoryHelper.StartNew(() =>
            {
                if (!TryAuthenticate(
                    operationResult => PopulateContainerSelectionWithFileNameResult(operationResult, raiseEvent: raiseEvent), true, handle))
                    return;

                var viewModel = container.Resolve<ContainerSelectionDialogViewModel>();
                // Cabinet metadata is looked up from cabinetId and the given attributes before the
                // view model is initialized, because Initialize takes it.
                var cabinetMeta = Extensibility.Helpers.ProfileAttributeDataHelper.RetrieveCabinetMetaData(documentsAdapter, cabinetId, attributes);
                // The sixth argument is true only when initialNavigationPath has non-whitespace
                // text. Cabinet item types are passed in only when cabinet selection is not
                // allowed. The file name is trimmed only when the editor is shown: with
                // showFileNameEditor false and initialFileName " a.docx", Initialize gets
                // string.Empty.
                viewModel.Initialize(dialogTitle, selectButtonCaption, cabinetMeta, initialNavigationPath, showProfileAttributes, !string.IsNullOrWhiteSpace(initialNavigationPath),
                    allowCabinetSelection ? null : StorageItemTypeHelper.CabinetStorageItemTypes,
                    showFileNameEditor, showFileNameEditor ? initialFileName?.Trim() : string.Empty);
                // A second Enter triggers the default button only when neither the file name
                // editor nor the profile attributes are shown. For example, showFileNameEditor
                // false and showProfileAttributes false gives true.
                viewModel.TriggerDefaultButtonOnSecondEnter = !(showFileNameEditor || showProfileAttributes);
                viewModel.AutomationIdPrefix = "Extensibility_";
                // Same collaboration-space filtering as in the multiple-selection dialog, applied
                // to this view model's navigation tree.
                viewModel.NavigationTreeViewModel.ItemTypesToIgnore = hideCollabSpaces ? new List<StorageItemType>()
                { StorageItemType.CollaborationSpaces, StorageItemType.CollaborationSpace } : null;
                if (dialogFactory.ShowDialog<ContainerSelectionDialog>(handle, viewModel).NullCheck(i => i.Value))
                {
                    IProfileAttributesCollection result = null;
                    // When attributes are not shown, the result carries null instead of an empty
                    // collection.
                    if (showProfileAttributes)
                    {
                        result = viewModel.AttributesData
                        .ToExtensibilityProfileAttributes();
                    }

                    // The container id is taken from the tree's populated directory through
                    // NullCheck, so no populated directory yields its default rather than an id.
                    PopulateContainerSelectionWithFileNameResult(ExtensibilityResult.Successful,
                        viewModel.GetContainerFullPath(), viewModel.GetSelectedCabinetId(), viewModel.NavigationTreeViewModel.PopulatedDirectory.NullCheck(i => i.Id), viewModel.FileName?.Trim(), result, raiseEvent);
                }
                else
                {
                    PopulateContainerSelectionWithFileNameResult(ExtensibilityResult.Cancelled, raiseEvent: raiseEvent);
                }
            }, e =>
            {
                // Logged, then reported as InternalError with every other result field left null.
                exceptionLogger.Log(e, true);
                PopulateContainerSelectionWithFileNameResult(ExtensibilityResult.InternalError, raiseEvent: raiseEvent);
            });
        }

        /// <summary>
        /// Returns null until ShowExtendedContainerSelectionDialog2 has been called once.
        /// </summary>
        public IExtendedContainerSelectionResult CheckExtendedContainerSelectionDialogResult2() => extendedContainerSelectionResult;

        /// <summary>
        /// Used for success, cancel, error and failed authentication. The event is traced and
        /// raised before the stored result is filled. With raiseEvent false, only the polled result
        /// is updated.
        /// </summary>
        private void PopulateContainerSelectionWithFileNameResult(ExtensibilityResult result,
            string containerPath = null, string cabinetId = null, string containerId = null, string fileName = null,
            IProfileAttributesCollection profileAttributes = null, bool raiseEvent = true)
        {
            if (raiseEvent)
            {
                var eventArg = new ExtendedContainerSelectionResultEventArg(result, containerPath, cabinetId, containerId, fileName, profileAttributes);
                TraceHelper.TraceEvent(ExtendedContainerSelection2ResultEvent, typeof(ExtendedContainerSelectionResultEventArg), eventArg);
                // The subscriber check is passed as a lambda, so it is evaluated by the helper
                // when it raises the event, not here.
                asyncEventHelper.RaiseAsyncEvent(() => ExtendedContainerSelection2ResultEvent != null,
                    () => ExtendedContainerSelection2ResultEvent(this, eventArg));
            }

            // Writes into the object the field holds now; with a null field nothing is stored.
            extendedContainerSelectionResult?.NullCheck(i =>
                i.InitializeResult(result, containerPath, cabinetId, containerId, fileName,
                    profileAttributes));
        }

        /// <summary>
        /// Counterpart for the multiple-selection dialog. It uses the same order: event first if
        /// raiseEvent is true, then the stored result.
        /// </summary>
        private void PopulateMultipleContainerSelectionDialogResult(ExtensibilityResult result, ILocationInfoCollection locationsInfo,
            bool raiseEvent)
        {
            if (raiseEvent)
            {
                var eventArg = new MultipleSelectionDialogEventsArg(result, locationsInfo);
                TraceHelper.TraceEvent(MultipleSelectionDialog2ResultEvent, typeof(MultipleSelectionDialogEventsArg), eventArg);
                asyncEventHelper.RaiseAsyncEvent(() => MultipleSelectionDialog2ResultEvent != null,
                    () => MultipleSelectionDialog2ResultEvent(this, eventArg));
            }

            multipleSelectionDialogResult?.InitializeResult(result, locationsInfo);
        }

        /// <summary>
        /// Converts each reactive attribute's model in list order; an empty list gives an empty
        /// collection.
        /// </summary>
        private IProfileAttributesCollection ToExtensibilityProfileAttributes(ProfileAttributesReactiveList profileAttrs)
        {
            var attributes = new ProfileAttributesCollection();
            foreach (var profileAttr in profileAttrs)
            {
                attributes.Add(profileAttr.Model.ToExtensibilityProfileAttribute());
            }
            return attributes;
        }

        /// <summary>
        /// Explicit interface member that forwards to the base class's SetAuthorizationContext.
        /// </summary>
        void IContainersDialogProxy4.SetAuthorizationContext(IAuthorizationContext context) => SetAuthorizationContext(context);

        /// <summary>
        /// Raised by PopulateMultipleContainerSelectionDialogResult only when the Show call passed
        /// raiseEvent true.
        /// </summary>
        public event MultipleSelectionDialogEventHandler MultipleSelectionDialog2ResultEvent;

        /// <summary>
        /// Raised by PopulateContainerSelectionWithFileNameResult only when the Show call passed
        /// raiseEvent true.
        /// </summary>
        public event ExtendedContainerSelectionResultEventHandler ExtendedContainerSelection2ResultEvent;
    }
}
