/*
 * Backs two asynchronous container dialogs for extensibility callers: a picker that returns
 * several chosen locations, and a pre-save check of a caller-supplied list of locations. Each
 * public entry point writes a journal entry and replaces a result object that callers can poll
 * through the matching Check method. It then does the work on a background task that authenticates
 * first. Outcomes reach the caller through that polled object and, when raiseEvent is true,
 * through an event raised asynchronously. The save check loads per-location data, checks
 * permissions and profile attributes, and opens the profile dialog only when at least one location
 * fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DecoratorAddin.Decorators;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Extensibility.Helpers;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.Decorators.Contract;
using ZentaNor.Decorators.Contract.DecoratorFactories;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using ContainerPermission = ZentaNor.Rest.Contracts.Models.V2.ContainerPermission;
using ProfileAttribute = ZentaNor.Client.Common.Contracts.Models.ProfileAttribute;
using ValidationHelper = ZentaNor.Client.Common.Contracts.ValidationHelper;

namespace ZentaNor.Client.Extensibility
{
    public class ContainersDialogProxy3 : Common.Contracts.AutorizationContextBase, IContainersDialogProxy3
    {
        /// <summary>
        /// Static and lazily created, so every instance shares one journal decorator, resolved on
        /// the first journaled call. The field has the same name as its interface, so the
        /// IExtensibilityJournalDecorator.Value calls below refer to this field.
        /// </summary>
        private static Lazy<IExtensibilityJournalDecorator> IExtensibilityJournalDecorator = new(ExtensibilityFactory.GetDecorator<IExtensibilityJournalDecorator>);

        private readonly AsyncEventHelper asyncEventHelper;
        private readonly ITaskFactoryHelper taskFactoryHelper;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IZentaNorAdapter documentsAdapter;
        private readonly IInjectionContainer container;
        private readonly IExtensibilityDialogFactory dialogFactory;
        private readonly ICabinetManagementAdapter cabinetManagementAdapter;
        private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
        private readonly IPromptIfEmptyHelper promptIfEmptyHelper;

        /// <summary>
        /// Polled result holders. Each is replaced at the start of its public method and filled in
        /// later by the background task through the Populate methods.
        /// </summary>
        private IMultipleSelectionDialogResult multipleSelectionDialogResult;
        private IValidateContainersForSavingResult validateContainersForSavingResult;

        /// <summary>
        /// Only stores dependencies. The offline mode manager goes to the base authorization class,
        /// which supplies TryAuthenticate.
        /// </summary>
        public ContainersDialogProxy3(IInjectionContainer container, AsyncEventHelper asyncEventHelper, IExtensibilityDialogFactory dialogFactory,
            ITaskFactoryHelper taskFactoryHelper, IZentaNorAdapter documentsAdapter, IExceptionLogger exceptionLogger, ICabinetManagementAdapter cabinetManagementAdapter, 
            INdFileExplorerAdapter ndFileExplorerAdapter, IPromptIfEmptyHelper promptIfEmptyHelper, IOfflineModeManager offlineModeManager) :
            base(offlineModeManager)
        {
            this.exceptionLogger = exceptionLogger;
            this.container = container;
            this.dialogFactory = dialogFactory;
            this.taskFactoryHelper = taskFactoryHelper;
            this.documentsAdapter = documentsAdapter;
            this.asyncEventHelper = asyncEventHelper;
            this.cabinetManagementAdapter = cabinetManagementAdapter;
            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
            this.promptIfEmptyHelper = promptIfEmptyHelper;
        }

        /// <summary>
        /// Raised only when the public method was called with raiseEvent true. The polled results
        /// are filled either way.
        /// </summary>
        public event MultipleSelectionDialogEventHandler MultipleSelectionDialogResultEvent;
        public event ValidateContainersForSavingEventHandler ValidateContainersForSavingResultEvent;

        /// <summary>
        /// Returns the object created by the latest ShowMultipleSelectionDialog call, or null if it
        /// was never called.
        /// </summary>
        public IMultipleSelectionDialogResult CheckMultipleSelectionDialogResult()
        {
            return multipleSelectionDialogResult;
        }

        [JournalMethod]
        public void ShowMultipleSelectionDialog([JournalParameter(Name = "cabinet")] string cabinetToNavigateId,
            IIntegerCollection notSelectableContainers, IStringCollection filterByCabinets,
            [JournalParameter(Name = "get profile attributes")] bool getCabinetProfileAttributes = false,
            string title = "Select locations", string mainButtonCaption = "Ok",
            [JournalParameter(Name = "parent window")] IntPtr? parentWindowHandle = null, bool raiseEvent = true)
        {
            // The call details are built by hand for the journal decorator. The argument array
            // follows the parameter order of this method.
            var aspectDetails = new CallInformation
            {
                Instance = this,
                Method = MethodInfo.GetCurrentMethod(),
                MethodArguments = new object[] { cabinetToNavigateId, notSelectableContainers, filterByCabinets, getCabinetProfileAttributes, title, mainButtonCaption, parentWindowHandle, raiseEvent }
            };

            IExtensibilityJournalDecorator.Value.OnEntry(aspectDetails);

            // Replaced before the task starts, so a poll right after this method returns sees the
            // new, not yet initialized object rather than the previous call's result.
            multipleSelectionDialogResult = new MultipleSelectionDialogResult();

            // The second delegate handles failures of the first: it logs the exception and reports
            // Error through the same result path.
            taskFactoryHelper.StartNew(() =>
            {
                // The callback lets the authentication step report its own outcome through the
                // usual result path. When it returns false, the task stops here without reporting
                // anything more itself.
                bool authorizationCheckResult = TryAuthenticate(operationResult =>
                    PopulateMultipleContainerSelectionDialogResult(operationResult, null, raiseEvent), parentWindowHandle: parentWindowHandle);

                if (!authorizationCheckResult)
                {
                    return;
                }

                // A null cabinet id throws here, before any dialog is created.
                cabinetToNavigateId = cabinetToNavigateId.Trim();

                // Disposed when the task body ends, which is after the selected locations have
                // been read from it.
                using var containerSelectionViewModel = container.Resolve<MultipleContainerSelectionDialogViewModel>();

                containerSelectionViewModel.Initialize(null, cabinetToNavigateId, notSelectableContainers, filterByCabinets,
                    getCabinetProfileAttributes, title, mainButtonCaption);

                // A dialog result without a value counts as false, so closing the window that way
                // is reported as Cancel.
                if (dialogFactory.ShowDialog<MultipleContainerSelectionDialogWindow>(parentWindowHandle, containerSelectionViewModel, false)
                    .NullCheck(i => i.Value, false))
                {
                    LocationInfoCollection selectedLocations = new();

                    foreach (var location in containerSelectionViewModel.SelectedLocations)
                    {
                        // The cabinet id comes from the location's parent cabinet in the tree when
                        // there is one. Otherwise it is asked from the cabinet management service,
                        // blocking on .Result, which is acceptable on this background task. If
                        // that lookup gives no item, the cabinet id is null.
                        LocationInfo locationInfo = new LocationInfo
                        {
                            ContainerId = location.Location.Id,
                            CabinetId = location.Location.GetParentCabinet()?.Id ??
                                        cabinetManagementAdapter.GetItemInfo(location.Location.Model.Id, location.Location.Model.ItemType).Result?.OwnerInfo.Cabinet,
                            ProfileAttributes = ToExtensibilityProfileAttributes(location.ProfileAttributes)
                        };

                        // The path is built from the location's parent line in the dialog's
                        // navigation tree and then joined into one string.
                        var pathToLocation = PathGeneratorHelper.GetCurrentElementLocation(location.Location.GetParentLine(),
                            containerSelectionViewModel.LocationsManagementViewModel.NavigationSelectableTreeViewModel, ndFileExplorerAdapter, null);
                        locationInfo.ContainerPath = PathGeneratorHelper.ConvertPathItemsToSolidPath(pathToLocation);

                        selectedLocations.Add(locationInfo);
                    }

                    // OK carries the filled collection. Cancel and Error carry null instead of an
                    // empty collection.
                    PopulateMultipleContainerSelectionDialogResult(ExtensibilityResult.OK, selectedLocations, raiseEvent);
                    return;
                }

                PopulateMultipleContainerSelectionDialogResult(ExtensibilityResult.Cancel, null, raiseEvent);
            }, e =>
            {
                exceptionLogger.Log(e);
                PopulateMultipleContainerSelectionDialogResult(ExtensibilityResult.Error, null, raiseEvent);
            });
        }

        /// <summary>
        /// Returns the object created by the latest ValidateContainersForSaving call, or null
        /// before the first call.
        /// </summary>
        public IValidateContainersForSavingResult CheckValidateContainersForSavingResult()
        {
            return validateContainersForSavingResult;
        }

        [JournalMethod]
        public void ValidateContainersForSaving(ILocationInfoCollection locations, [JournalParameter(Name = "use cabinet profile")] bool useCabinetProfile,
            string dialogTitle = "Save", string mainButtonCaption = "Ok",
            [JournalParameter(Name = "parent window")] IntPtr? parentWindowHandle = null, bool raiseEvent = true)
        {
            var aspectDetails = new CallInformation
            {
                Instance = this,
                Method = MethodInfo.GetCurrentMethod(),
                MethodArguments = new object[] { locations, useCabinetProfile, dialogTitle, mainButtonCaption, parentWindowHandle, raiseEvent }
            };

            IExtensibilityJournalDecorator.Value.OnEntry(aspectDetails);

            // Reset before the task starts, for the same polling reason as in
            // ShowMultipleSelectionDialog.
            validateContainersForSavingResult = new ValidateContainersForSavingResult();

            taskFactoryHelper.StartNew(() =>
            {
                bool authorizationCheckResult =  TryAuthenticate(operationResult =>
                    PopulateValidateContainersForSavingResult(operationResult, raiseEvent: raiseEvent), parentWindowHandle: parentWindowHandle);

                if (!authorizationCheckResult)
                {
                    return;
                }

                // One collection serves two passes. First it gathers locations whose data could
                // not be loaded at all. If there are any, the method stops with Error and those
                // locations, and no dialog opens. For example, if one of three locations fails to
                // load its container info, Error is reported with just that one.
                LocationInfoCollection locationsErrors = new();

                List<ContainerSaveData> saveDataForLocations = RetriveSaveDataForLocations(locations, locationsErrors);

                if (locationsErrors.Count > 0)
                {
                    PopulateValidateContainersForSavingResult(ExtensibilityResult.Error, locationsErrors, raiseEvent);
                    return;
                }

                // The second pass adds locations that fail permission or profile checks. It also
                // writes LocationError, LocationProfile and AllowClosedAttributes into the save
                // data that the dialog uses later.
                ValidateLocations(saveDataForLocations, locationsErrors, useCabinetProfile);

                // When every location passes, OK is reported with each location's identifier and
                // the profile computed during validation, without showing any dialog.
                if (locationsErrors.Count == 0)
                {
                    PopulateValidateContainersForSavingResult(ExtensibilityResult.OK,
                        ContainerLocationsListToLocationsCollection(saveDataForLocations.Select(i => CreateLocationInfo(i.ItemInfo.Identifier, i.LocationProfile))),
                        raiseEvent);
                    return;
                }

                // When some locations fail, the dialog receives all locations, not only the
                // failing ones. Its OK or Cancel replaces the error list as the reported outcome.
                ConfigureAndShowProfileLocationsDialogViewModel(saveDataForLocations, dialogTitle, mainButtonCaption, parentWindowHandle,
                    (result, resultLocations) => PopulateValidateContainersForSavingResult(result, resultLocations, raiseEvent));
            }, e =>
            {
                exceptionLogger.Log(e);
                PopulateValidateContainersForSavingResult(ExtensibilityResult.Error, raiseEvent: raiseEvent);
            });
        }

        /// <summary>
        /// Fills the profile dialog with every location, its errors and its profile, and shows it
        /// modally. It then hands the dialog outcome and each location's current attributes to the
        /// callback. The attributes are handed over on Cancel as well as on OK.
        /// </summary>
        private void ConfigureAndShowProfileLocationsDialogViewModel(List<ContainerSaveData> locationsSaveData, string dialogTitle, string mainButtonCaption,
            IntPtr? parentWindowHandle, Action<ExtensibilityResult, ILocationInfoCollection> populateResultAction)
        {
            using var profileLocationsDialogViewModel = container.Resolve<ProfileLocationsDialogViewModel>();

            // Blank captions fall back to the resource texts, and other captions are trimmed. For
            // example, " Save  " becomes "Save".
            string buttonCaption = string.IsNullOrWhiteSpace(mainButtonCaption) ? Resources.OKButtonCaption : mainButtonCaption.Trim();
            dialogTitle = string.IsNullOrWhiteSpace(dialogTitle) ? Resources.SaveCaption : dialogTitle.Trim();

            profileLocationsDialogViewModel.InitializeDialogParameters(buttonCaption, dialogTitle);

            foreach (var locationSaveData in locationsSaveData)
            {
                profileLocationsDialogViewModel.AddLocation(locationSaveData.ItemInfo, locationSaveData.LocationProfile, locationSaveData.CabinetMetadata,
                    locationSaveData.CabinetInfo, locationSaveData.LocationError, true, allowClosedAttributes: locationSaveData.AllowClosedAttributes);
            }

            // Validated before showing, so the errors are already visible when the dialog opens.
            profileLocationsDialogViewModel.ValidateLocations();

            var initializeResult = dialogFactory.ShowDialog<ProfileLocationsDialog>(parentWindowHandle, profileLocationsDialogViewModel)
                .GetValueOrDefault() ? ExtensibilityResult.OK : ExtensibilityResult.Cancel;

            // This projection is lazy. It is enumerated inside
            // ContainerLocationsListToLocationsCollection before the using declaration disposes
            // the view model at the end of the method, so the two steps must stay in this order.
            var resultLocations = profileLocationsDialogViewModel.Locations.Select(
                location => CreateLocationInfo(location.Location.Identifier, location.ProfileAttributes.Select(i => i.Model).ToList()));

            populateResultAction.Invoke(initializeResult,
                ContainerLocationsListToLocationsCollection(resultLocations));
        }

        /// <summary>
        /// Copies into the concrete collection type in input order. An empty input gives an empty
        /// collection.
        /// </summary>
        private ILocationInfoCollection ContainerLocationsListToLocationsCollection(IEnumerable<ILocationInfo> locationsInfo)
        {
            LocationInfoCollection locationsInfoCollection = new();

            foreach (var locationInfo in locationsInfo)
            {
                locationsInfoCollection.Add(locationInfo);
            }

            return locationsInfoCollection;
        }

        /// <summary>
        /// Converts the internal profile attributes into the extensibility form and pairs them with
        /// the given container id.
        /// </summary>
        private ILocationInfo CreateLocationInfo(string locationId, List<ProfileAttribute> profile)
        {
            return new LocationInfo { ContainerId = locationId, ProfileAttributes = profile.ToExtensibilityProfileAttributes() };
        }

        /// <summary>
        /// The conditions short-circuit. A load error already set skips both checks.
        /// ValidateLocationsForSaving overwrites LocationError, so the profile check runs only when
        /// the permission check passes. The caller's original LocationInfo is what gets reported as
        /// invalid.
        /// </summary>
        private void ValidateLocations(List<ContainerSaveData> locationsSaveData, ILocationInfoCollection invalidLocations, bool useCabinetProfile)
        {
            foreach (var locationSaveData in locationsSaveData)
            {
                if (!string.IsNullOrWhiteSpace(locationSaveData.LocationError) || !ValidateLocationsForSaving(locationSaveData) || !ValidateLocationsProfiles(locationSaveData, useCabinetProfile))
                {
                    invalidLocations.Add(locationSaveData.LocationInfo);
                }
            }
        }

        /// <summary>
        /// Locations whose data could not be built are added to invalidLocations and left out of
        /// the result, so the returned list can be shorter than the input.
        /// </summary>
        private List<ContainerSaveData> RetriveSaveDataForLocations(ILocationInfoCollection locations, ILocationInfoCollection invalidLocations)
        {
            List<ContainerSaveData> containersSaveData = new();
            foreach (var location in locations)
            {
                var locationInfo = location as ILocationInfo;

                var saveData = GetContainerSaveData(locationInfo);
                if (saveData == null)
                {
                    invalidLocations.Add(locationInfo);
                    continue;
                }

                containersSaveData.Add(saveData);
            }

            return containersSaveData;
        }

        /// <summary>
        /// Replaces any earlier LocationError with the permission and metadata check message. A
        /// blank message means the location may be saved to.
        /// </summary>
        private bool ValidateLocationsForSaving(ContainerSaveData locationSaveData)
        {
            locationSaveData.LocationError = ValidationHelper.ValidateContainerForSaving(locationSaveData.LocationPermission,
                locationSaveData.CabinetMetadata, locationSaveData.ItemInfo);

            return string.IsNullOrWhiteSpace(locationSaveData.LocationError);
        }

        /// <summary>
        /// Merges the container's default attributes with, optionally, the cabinet's email
        /// defaults. It builds the location metadata from these and the caller's attributes, then
        /// stores the resulting profile. Next it relaxes closed-value checks where the cabinet
        /// allows this and applies the prompt-if-empty rules. Last it validates the profile.
        /// Failing to load the cabinet settings or the metadata sets an incomplete-data error and
        /// returns false.
        /// </summary>
        private bool ValidateLocationsProfiles(ContainerSaveData locationSaveData, bool useCabinetProfile)
        {
            var userAttributes = ProfileAttributeDataHelper.GetDocumentAttributesCollection(locationSaveData.LocationInfo.ProfileAttributes);
            
            List<NdDocumentAttribute> locationDefaultProfiles = new();
            if (locationSaveData.LocationDefaultAttributes != null)
            {
                locationDefaultProfiles.AddRange(locationSaveData.LocationDefaultAttributes);
            }
            
            // Cabinet defaults are added only for ids not already present, so the container's own
            // defaults take precedence. For example, container default 5 and cabinet email
            // defaults 5 and 7 give the container's 5 plus the cabinet's 7.
            if (useCabinetProfile)
            {
                var cabinetSettingsOperationResult = documentsAdapter.GetCabinetSettings(locationSaveData.CabinetInfo.Id);
                if (!cabinetSettingsOperationResult.HasResult)
                {
                    locationSaveData.LocationError = Resources.LocationDataNotLoadedCompletely;
                    return false;
                }

                locationDefaultProfiles.AddRange(cabinetSettingsOperationResult.ToResult().EmailSettings.EmailDefaultAttributes.Where(locationAttribute =>
                {
                    return locationDefaultProfiles.All(defaultAttribute => defaultAttribute.Id != locationAttribute.Id);
                }));
            }

            var metadataOperationResult =
                documentsAdapter.BuildLocationMetadataBasedOnAttributesCollection(locationSaveData.CabinetInfo, 
                    locationSaveData.ItemInfo.ItemType, userAttributes, locationDefaultProfiles);

            if (!metadataOperationResult.HasResult)
            {
                locationSaveData.LocationError = Resources.LocationDataNotLoadedCompletely;
                return false;
            }

            var profileAttributesForLocation = metadataOperationResult.Result.ProfileAttributes;

            // With no profile attributes the location is valid, and LocationProfile is left as it
            // was.
            if (!profileAttributesForLocation.Any())
            {
                return true;
            }

            locationSaveData.LocationProfile = profileAttributesForLocation;

            // When filing to closed attributes is allowed, closed-value validation is turned off
            // for each attribute, and the dialog is told so through AllowClosedAttributes.
            if (LocationMetadataLoadingHelper.CheckFilingToClosedAttributesAllowed(locationSaveData.CabinetInfo, documentsAdapter))
            {
                locationSaveData.AllowClosedAttributes = true;
                foreach (var profileAttribute in profileAttributesForLocation)
                {
                    profileAttribute.ValidateByClosedRule = false;
                }
            }

            // An unknown admin state counts as not an administrator.
            promptIfEmptyHelper.UpdateTreatAsRequired(profileAttributesForLocation, locationSaveData.CabinetInfo.Id, locationSaveData.CabinetInfo.IsUserCabinetAdmin ?? false, true);

            return ValidationHelper.ValidateProfileAttributes(profileAttributesForLocation);
        }

        /// <summary>
        /// The container id alone decides the storage type. An unsupported type throws
        /// NotSupportedException. Nothing in the loading loop catches it, so it ends the whole
        /// validation instead of marking just this location invalid.
        /// </summary>
        private ContainerSaveData GetContainerSaveData(ILocationInfo location)
        {
            var containerLocation = location as LocationInfo;

            var containerType = EnvelopeIdToStorageItemTypeConverter.GetStorageItemType(containerLocation.ContainerId);

            switch (containerType)
            {
                case StorageItemType.Cabinet:
                    return BuildContainerSaveDataForCabinet(containerLocation);
                case StorageItemType.Matter:
                case StorageItemType.Document:
                case StorageItemType.Email:
                    // Matters, documents and emails share one loader and differ only in the item
                    // type recorded.
                    return BuildContainerSaveDataForNotCabinetContainers(id => documentsAdapter.GetContainerInfo(id), containerLocation, containerType);
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The container info must load: a failure throws, is logged, and the method returns null,
        /// which marks the location invalid. Missing cabinet info or metadata only sets
        /// LocationError, so such a location is still returned and later fails validation with that
        /// message.
        /// </summary>
        private ContainerSaveData BuildContainerSaveDataForNotCabinetContainers(Func<string, OperationResult<NdDocumentInformation>> getContainerInfoFunc, ILocationInfo location, StorageItemType containerType)
        {
            try
            {
                string locationError = string.Empty;

                var document = getContainerInfoFunc.Invoke(location.ContainerId).ToResultOrException();
                
                // Cabinet data is looked up through the cabinet that owns the container, not
                // through the container id.
                var cabinetInfoOperationResult = documentsAdapter.GetCabinetInfo(document.OwnerInfo.Cabinet);
                var shortCabinetMetadataOperationResult = documentsAdapter.GetShortCabinetMetadata(document.OwnerInfo.Cabinet);
                var locationPermissionOperationResult = ndFileExplorerAdapter.GetUserPermission(location.ContainerId);

                if (!cabinetInfoOperationResult.HasResult || !shortCabinetMetadataOperationResult.HasResult)
                {
                    locationError = Resources.LocationDataNotLoadedCompletely;
                }

                return new ContainerSaveData()
                {
                    ItemInfo = new StorageItemInfo
                    {
                        Identifier = location.ContainerId,
                        ItemType = containerType,
                        Id = document.DocInfo.Id,
                        Name = document.DocInfo.Name
                    },
                    LocationError = locationError,
                    LocationPermission = locationPermissionOperationResult.ToResult(),
                    LocationDefaultAttributes = document.Attributes,
                    CabinetInfo = cabinetInfoOperationResult.ToResult(),
                    CabinetMetadata = shortCabinetMetadataOperationResult.ToResult(),
                    LocationInfo = location
                };
            }
            catch (Exception e)
            {
                exceptionLogger.Log(e);
                return null;
            }
        }

        /// <summary>
        /// The cabinet info must load, otherwise the method returns null after logging. Missing
        /// metadata only sets LocationError. Permission and default attributes are left unset for
        /// cabinets.
        /// </summary>
        private ContainerSaveData BuildContainerSaveDataForCabinet(LocationInfo location)
        {
            try
            {
                string locationError = string.Empty;

                var cabinetInfo = documentsAdapter.GetCabinetInfo(location.ContainerId).ToResultOrException();

                var shortCabinetMetadataOperationResult = documentsAdapter.GetShortCabinetMetadata(location.ContainerId);

                if (!shortCabinetMetadataOperationResult.HasResult)
                {
                    locationError = Resources.LocationDataNotLoadedCompletely;
                }

                return new ContainerSaveData()
                {
                    ItemInfo = new StorageItemInfo
                    {
                        Identifier = location.ContainerId,
                        ItemType = StorageItemType.Cabinet,
                        Id = cabinetInfo.Id,
                        Name = cabinetInfo.Name
                    },
                    LocationError = locationError,
                    LocationInfo = location,
                    CabinetInfo = cabinetInfo,
                    CabinetMetadata = shortCabinetMetadataOperationResult.ToResult()
                };
            }
            catch (Exception e)
            {
                exceptionLogger.Log(e);
                return null;
            }
        }

        /// <summary>
        /// The event is raised only if a handler is subscribed when the async raise runs, and it is
        /// raised before the polled result is initialized. A null result holder is skipped.
        /// </summary>
        private void PopulateValidateContainersForSavingResult(ExtensibilityResult result,
            ILocationInfoCollection locations = null, bool raiseEvent = true)
        {
            if (raiseEvent)
            {
                var eventArg = new ValidateContainersForSavingResultEventArg(result, locations);

                TraceHelper.TraceEvent(ValidateContainersForSavingResultEvent, typeof(ValidateContainersForSavingResultEventArg), eventArg);

                asyncEventHelper.RaiseAsyncEvent(
                    () => ValidateContainersForSavingResultEvent != null,
                    () => ValidateContainersForSavingResultEvent(this, eventArg));
            }

            validateContainersForSavingResult.NullCheck(i => i.InitializeResult(result, locations));
        }

        /// <summary>
        /// Same order as the save-check variant: the optional async event first, then the polled
        /// result, skipped when that holder is null.
        /// </summary>
        private void PopulateMultipleContainerSelectionDialogResult(ExtensibilityResult result,
            ILocationInfoCollection locationsInfo, bool raiseEvent)
        {
            if (raiseEvent)
            {
                var eventArg = new MultipleSelectionDialogEventsArg(result, locationsInfo);

                TraceHelper.TraceEvent(MultipleSelectionDialogResultEvent, typeof(MultipleSelectionDialogEventsArg), eventArg);

                asyncEventHelper.RaiseAsyncEvent(
                    () => MultipleSelectionDialogResultEvent != null,
                    () => MultipleSelectionDialogResultEvent(this, eventArg));
            }

            multipleSelectionDialogResult?.InitializeResult(result, locationsInfo);
        }

        /// <summary>
        /// Converts each item's underlying model into the extensibility attribute form, in list
        /// order.
        /// </summary>
        private IProfileAttributesCollection ToExtensibilityProfileAttributes(ProfileAttributesReactiveList profileAttrs)
        {
            var extProfileAttrs = new ProfileAttributesCollection();

            foreach (var profileAttr in profileAttrs)
            {
                extProfileAttrs.Add(profileAttr.Model.ToExtensibilityProfileAttribute());
            }

            return extProfileAttrs;
        }

        /// <summary>
        /// Explicit interface implementation, so the authorization context can be set through an
        /// IContainersDialogProxy3 reference and is handed to the base class.
        /// </summary>
        void IContainersDialogProxy3.SetAuthorizationContext(IAuthorizationContext context)
        {
            base.SetAuthorizationContext(context);
        }

        /// <summary>
        /// Per-location working record for the save check. The Build methods fill it, validation
        /// changes LocationError, LocationProfile and AllowClosedAttributes, and the profile dialog
        /// reads it. LocationInfo keeps the caller's own object so it can be reported back in error
        /// lists.
        /// </summary>
        private class ContainerSaveData
        {
            public ILocationInfo LocationInfo { get; set; }
            public StorageItemInfo ItemInfo { get; set; }
            public ContainerPermission LocationPermission { get; set; }
            public List<NdDocumentAttribute> LocationDefaultAttributes { get; set; }
            public List<ProfileAttribute> LocationProfile { get; set; }
            public CabinetInfo CabinetInfo { get; set; }
            public ShortCabinetMetadata CabinetMetadata { get; set; }
            public string LocationError { get; set; }
            public bool AllowClosedAttributes { get; set; }
        }
    }

}
