/*
 * Builds the client's view models by resolving them from the injection container and initializing
 * each one with the caller's data. Navigation tree items and directory content items are picked by
 * StorageItemType. For container kinds, a ContainerNameViewModel and then a
 * ContainerContextMenuViewModel are built first and handed to InitializeDependencies before the
 * item's own Initialize runs. Document-related list items get a DocumentNameViewModel whose
 * edit-mode and renaming events are pushed onto an event stream as activity center messages. Child
 * view models and subscriptions are tied to their owner's lifetime through DisposeWith, and the
 * only shared state is the cabinet tree state adapter resolved once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.ActivityCenter;
using ZentaNor.Client.Presentation.ViewModels.ActivityCenter.RenameingMessages;
using ZentaNor.Client.Presentation.ViewModels.ChipsComboBoxFilter;
using ZentaNor.Client.Presentation.ViewModels.DocumentDetailsPanel;
using ZentaNor.Client.Presentation.ViewModels.DocumentImport;
using ZentaNor.Client.Presentation.ViewModels.DocumentLocation;
using ZentaNor.Client.Presentation.ViewModels.ImageConversion;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.DirectoryContent;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Client.Presentation.ViewModels.LookupDialog;
using ZentaNor.Client.Presentation.ViewModels.ModifyAccess;
using ZentaNor.Client.Presentation.ViewModels.Renaming;
using ZentaNor.Client.Presentation.ViewModels.SecuredLinks;
using ZentaNor.DocumentImport.Contracts.Models;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using ReactiveUI;
using SearchRequest = ZentaNor.Client.Common.Contracts.Models.SearchRequest;
using FileItemViewModel = ZentaNor.Client.Presentation.ViewModels.ItemContent.DirectoryContent.FileItemViewModel;
using NdSecurityTemplate = ZentaNor.Rest.Client.DTO.NdSecurityTemplate;
using NdUserInfo = ZentaNor.Rest.Client.DTO.NdUserInfo;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// Keeps no per-call state: every method works only from its arguments, the container and the
    /// cabinet tree state adapter, so methods can be called in any order after construction.
    /// </summary>
    public class ViewModelFactory
    {
        /// <summary>
        /// Source of every view model this factory returns and of the nested view models it wires
        /// into them; the private helpers also resolve from it.
        /// </summary>
        private readonly IInjectionContainer container;

        /// <summary>
        /// Read only when creating Cabinet and Favorites navigation items, both to restore their
        /// expanded state and to hand to InitializeSubscriptions.
        /// </summary>
        private ICabinetTreeStateAdapter cabinetTreeStateAdapter;

        public ViewModelFactory(IInjectionContainer container)
        {
            this.container = container;

            // Resolved once here, so every Cabinet and Favorites item created through this factory
            // gets the same adapter instance rather than resolving its own.
            cabinetTreeStateAdapter = container.Resolve<ICabinetTreeStateAdapter>();
        }

        /// <summary>
        /// Maps a storage item to its navigation tree view model. A null itemInfo and any type
        /// without a case, for example Document, both yield null rather than an exception, unlike
        /// CreateDirectoryContentItem, which throws for unknown types.
        /// </summary>
        public ItemViewModel CreateNavigationItem(StorageItemInfo itemInfo, ItemViewModel parentViewModel)
        {
            if (itemInfo == null)
            {
                return null;
            }

            // Each case decides two things: the concrete view model type, and whether it goes
            // through CreateNdContainerItemViewModel, which adds the container name and context
            // menu view models before the case's own initialization runs.
            switch (itemInfo.ItemType)
            {
                case StorageItemType.FavoriteWorkspace:
                {
                    return container.Resolve<FavoriteWorkspacesItemViewModel>(instance => instance.Initialize(itemInfo, parentViewModel));
                }
                case StorageItemType.RecentWorkspace:
                {
                    return container.Resolve<RecentWorkspacesItemViewModel>(instance => instance.Initialize(itemInfo, parentViewModel));
                }
                case StorageItemType.Folder:
                {
                    return container.Resolve<FoldersItemViewModel>(instance => instance.Initialize(itemInfo, parentViewModel));
                }
                case StorageItemType.Cabinet:
                {
                    // Cabinet items use the workspaces-aware cabinet view model. Id is read only
                    // after Initialize has run, and together with the item type it is the key into
                    // the adapter for the saved open state. InitializeSubscriptions then receives
                    // the same adapter, so expansion changes go back to the store that supplied
                    // the initial value.
                    return this.CreateNdContainerItemViewModel<CabinetWithWorkspacesItemViewModel>(itemInfo, (ndContainerItemViewModel) =>
                    {
                        ndContainerItemViewModel.Initialize(itemInfo, parentViewModel);
                        ndContainerItemViewModel.IsExpanded = this.cabinetTreeStateAdapter.GetOpenState(ndContainerItemViewModel.Id, itemInfo.ItemType);
                        ndContainerItemViewModel.InitializeSubscriptions(cabinetTreeStateAdapter);
                    });
                }
                // These three types share NdQueryItemViewModel and the same Initialize flags
                // (true, false); the flags' meaning lives in that view model.
                case StorageItemType.Search:
                case StorageItemType.Library:
                case StorageItemType.AllRecentItems:
                {
                    return this.CreateNdContainerItemViewModel<NdQueryItemViewModel>(itemInfo, (ndContainerItemViewModel) =>
                    {
                        ndContainerItemViewModel.Initialize(itemInfo, parentViewModel, true, false);
                    });
                }
                // Initialized exactly like the Search, Library and AllRecentItems group above,
                // with the same view model type and flags, but kept as its own case.
                case StorageItemType.AllRecentWorkspaces:
                {
                    return this.CreateNdContainerItemViewModel<NdQueryItemViewModel>(itemInfo, (ndContainerItemViewModel) =>
                    {
                        ndContainerItemViewModel.Initialize(itemInfo, parentViewModel, true, false);
                    });
                }
                // Repository items are resolved directly, so they get no container name or context
                // menu view models.
                case StorageItemType.Repository:
                {
                    return container.Resolve<RepositoryItemViewModel>(instance => instance.Initialize(itemInfo, parentViewModel));
                }
                // Favorites uses CabinetItemViewModel rather than
                // CabinetWithWorkspacesItemViewModel. It restores expansion the same way as
                // Cabinet, but the adapter key uses the Favorites item type, so its state is
                // stored separately from cabinets.
                case StorageItemType.Favorites:
                {
                    return this.CreateNdContainerItemViewModel<CabinetItemViewModel>(itemInfo, (ndContainerItemViewModel) =>
                    {
                        ndContainerItemViewModel.Initialize(itemInfo, parentViewModel);
                        ndContainerItemViewModel.IsExpanded = this.cabinetTreeStateAdapter.GetOpenState(ndContainerItemViewModel.Id, itemInfo.ItemType);
                        ndContainerItemViewModel.InitializeSubscriptions(cabinetTreeStateAdapter);
                    });
                }
                // A single collaboration space gets the container name and context menu wiring but
                // no expansion-state restore.
                case StorageItemType.CollaborationSpace:
                {
                    return this.CreateNdContainerItemViewModel<NdWorkspaceItemViewModel>(itemInfo, (ndContainerItemViewModel) => ndContainerItemViewModel.Initialize(itemInfo, parentViewModel));
                }
                // The collaboration spaces root also goes through the container helper and only
                // calls the two-argument Initialize.
                case StorageItemType.CollaborationSpaces:
                {
                    return this.CreateNdContainerItemViewModel<CollaborationSpacesItemViewModel>(itemInfo, (ndContainerItemViewModel) =>
                    {
                        ndContainerItemViewModel.Initialize(itemInfo, parentViewModel);
                    });
                }
            }

            // Reached for every StorageItemType that has no case above; callers must handle a null
            // result.
            return null;
        }

        /// <summary>
        /// Creates the directory content item.
        /// </summary>
        /// <param name="itemInfo">The item information.</param>
        /// <returns>DirectoryContentItemViewModel.</returns>
        /// <exception cref="NotSupportedException"></exception>
        public DirectoryContentItemViewModel CreateDirectoryContentItem(StorageItemInfo itemInfo)
        {
            // A null itemInfo yields null, while a non-null item of an unlisted type throws
            // NotSupportedException in the default branch below.
            if (itemInfo == null)
            {
                return null;
            }

            // Each case assigns model and breaks, so the single return below serves all supported
            // types.
            DirectoryContentItemViewModel model = null;
            switch (itemInfo.ItemType)
            {
                case StorageItemType.Document:
                    {
                        // Documents get a FileItemViewModel with a DocumentNameViewModel resolved
                        // directly, without the event-stream wiring that
                        // CreateDocumentNameViewModel adds. This matches CreateFileItemViewModel
                        // except that null input returns null instead of throwing.
                        model = container.Resolve<FileItemViewModel>(instance => instance.Initialize(itemInfo, container.Resolve<DocumentNameViewModel>()));
                        break;
                    }
                // Workspace, folder and repository entries all share the plain
                // DirectoryContentItemViewModel initialized from the item alone.
                case StorageItemType.FavoriteWorkspace:
                case StorageItemType.RecentWorkspace:
                case StorageItemType.Folder:
                case StorageItemType.Repository:
                    {
                        model = container.Resolve<DirectoryContentItemViewModel>(instance => instance.Initialize(itemInfo));
                        break;
                    }
                // Container kinds follow a fixed order. The name view model is created first
                // because the context menu view model takes it as a dependency. Both are passed to
                // InitializeDependencies before Initialize, and both are disposed with the new
                // instance, which serves as their parent disposable.
                case StorageItemType.Cabinet:
                case StorageItemType.AllRecentWorkspaces:
                case StorageItemType.Search:
                case StorageItemType.AllRecentItems:
                case StorageItemType.Favorites:
                case StorageItemType.CollaborationSpace:
                case StorageItemType.Library:
                case StorageItemType.CollaborationSpaces:
                    {
                        model = container.Resolve<NdContainerContentItemViewModel>(instance =>
                        {
                            var containerNameViewModel = this.CreateContainerNameViewModel(instance, itemInfo);
                            var containerContextMenuViewModel = this.CreateContainerContextMenuViewModel(instance, containerNameViewModel, itemInfo);
                            instance.InitializeDependencies(containerContextMenuViewModel, containerNameViewModel);
                            instance.Initialize(itemInfo);
                        });
                        break;
                    }
                default:
                    throw new NotSupportedException();
            }

            return model;
        }

        /// <summary>
        /// Creates the file item view model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>FileItemViewModel.</returns>
        /// <exception cref="ArgumentNullException">model</exception>
        public FileItemViewModel CreateFileItemViewModel(StorageItemInfo model)
        {
            // Unlike the two methods above, a null item here is rejected with
            // ArgumentNullException rather than returning null.
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            return container.Resolve<FileItemViewModel>(instance => instance.Initialize(model, container.Resolve<DocumentNameViewModel>()));
        }

        /// <summary>
        /// Create the profile attribute view model.
        /// </summary>
        /// <param name="attribute">The attribute (ClientID, MatterNumber,...).</param>
        /// <param name="shouldConverToExactSearchValue">Indicates if the value should be converted to the exact search value.</param>
        /// <param name="allowMultipleValues">Indicates wether multiple values are allowed.</param>
        /// <param name="includeClosedItems">Indicates wether the search results should include closed containers. </param>
        /// <returns>ProfileAttributeViewModel.</returns>
        public ProfileAttributeViewModel CreateProfileAttributeViewModel(ProfileAttribute attribute, bool shouldConverToExactSearchValue = false, bool useBeginWith = true, bool allowMultipleValues = true, bool includeClosedItems = false)
        {
            // Forwards all five arguments in order. With the defaults, exact-search conversion is
            // off, begin-with matching is on, multiple values are allowed and closed items are
            // excluded.
            return container.Resolve<ProfileAttributeViewModel>(instance => instance.Initialize(attribute, shouldConverToExactSearchValue, useBeginWith, allowMultipleValues, includeClosedItems));
        }

        /// <summary>
        /// Creates the add workspace view model.
        /// </summary>
        /// <param name="cabinetModel">The cabinet model.</param>
        /// <returns>A new instance of the AddWorkspaceViewModel</returns>
        public AddWorkspaceViewModel CreateAddWorkspaceViewModel(StorageItemInfo cabinetModel)
        {
            // Resolved without an initializer and initialized afterwards with both flags true.
            // cabinetModel is passed through unchecked, so a null value reaches
            // InitializeViewModel unchanged.
            var model = container.Resolve<AddWorkspaceViewModel>();

            model.InitializeViewModel(cabinetModel, true, true);

            return model;
        }

        /// <summary>
        /// Creates the add favorite workspaces view model.
        /// </summary>
        /// <param name="parentViewModel">The parent view model.</param>
        /// <returns>AddFavoriteWorkspaceItemViewModel instance.</returns>
        public AddFavoriteWorkspaceItemViewModel CreateAddFavoriteWorkspaceItemViewModel(FavoriteWorkspacesItemViewModel parentViewModel)
        {
            // The new item receives the favorite workspaces node it will belong to as its parent.
            return container.Resolve<AddFavoriteWorkspaceItemViewModel>(instance => instance.Initialize(parentViewModel));
        }

        /// <summary>
        /// Create search item view model.
        /// </summary>
        /// <returns>Search instance</returns>
        public SearchItemViewModel CreateSearchItemViewModel()
        {
            return container.Resolve<SearchItemViewModel>();
        }

        /// <summary>
        /// Create home item view model.
        /// </summary>
        /// <returns>HomeItemViewModel instance</returns>
        public HomeItemViewModel CreateHomeItemViewModel()
        {
            return container.Resolve<HomeItemViewModel>();
        }

        /// <summary>
        /// Create 'All Recent Documents' navigation item view model.
        /// </summary>
        /// <returns>ItemViewModel instance</returns>
        public ItemViewModel CreateRecentDocumentsItemViewModel(BaseNavigationTreeViewModel model, bool selectRecentDocs)
        {
            // The navigation tree view model and the selectRecentDocs flag are passed straight to
            // Initialize.
            return container.Resolve<RecentDocumentsItemViewModel>(instance => instance.Initialize(model, selectRecentDocs));
        }

        /// <summary>
        /// Create 'Recent Locations' navigation item view model.
        /// </summary>
        /// <returns>RecentLocationsItemViewModel instance</returns>
        public RecentLocationsItemViewModel CreateRecentLocationsItemViewModel()
        {
            return container.Resolve<RecentLocationsItemViewModel>();
        }

        /// <summary>
        /// Create 'Suggested Recent Locations' navigation item view model.
        /// </summary>
        /// <returns>SuggestedRecentLocationsViewModel instance</returns>
        public SuggestedRecentLocationsViewModel CreateSuggestiveRecentLocationsItemViewModel(string emailAddressForSuggestion)
        {
            // Initialized after Resolve returns, with the email address used as the basis for
            // suggestions.
            var suggestiveRecentLocationsVM = container.Resolve<SuggestedRecentLocationsViewModel>();
            suggestiveRecentLocationsVM.Initialize(emailAddressForSuggestion);

            return suggestiveRecentLocationsVM;
        }

        /// <summary>
        /// Create 'Current Document' navigation item view model.
        /// </summary>
        /// <returns>ItemViewModel instance</returns>
        public CurrentDocumentItemViewModel CreateCurrentDocumentItemViewModel(DocumentEchoInfo documentEchoInfo, bool ignoreDocumentExtensionForSaveType)
        {
            // Forwards the echo info and the flag about ignoring the document extension when
            // choosing the save type.
            return container.Resolve<CurrentDocumentItemViewModel>(instance => instance.Initialize(documentEchoInfo, ignoreDocumentExtensionForSaveType));
        }

        /// <summary>
        /// Create 'Local Browser' navigation item view model.
        /// </summary>
        /// <returns>ItemViewModel instance</returns>
        public ItemViewModel CreateLocalBrowserItemViewModel()
        {
            return container.Resolve<LocalBrowserItemViewModel>();
        }

        public VersionInformationDialogViewModel CreateVersionInformationDialogViewModel(string envelopeId, int versionNumber)
        {
            // A null decorator area is passed, so this dialog is not set up for the notification
            // area.
            return this.container.Resolve<VersionInformationDialogViewModel>(instance => instance.Initialize(envelopeId, versionNumber, null));
        }

        public VersionInformationDialogViewModelExtended CreateVersionInformationDialogViewModelExtended(string envelopeId, int versionNumber)
        {
            // Same as the method above, but resolves the extended dialog type.
            return this.container.Resolve<VersionInformationDialogViewModelExtended>(instance => instance.Initialize(envelopeId, versionNumber, null));
        }

        /// <summary>
        /// Returns the extended dialog typed as its base class. It accepts a nullable version, sets
        /// the NotificationArea decorator, and prefixes automation ids with "NotificationArea_" so
        /// UI automation can tell this instance apart from dialogs created by the two methods
        /// above.
        /// </summary>
        public VersionInformationDialogViewModel CreateVersionInformationDialogViewModelExtendedForNotificationArea(string envelopeId, int? versionNumber)
        {
            return this.container.Resolve<VersionInformationDialogViewModelExtended>(instance =>
            {
                instance.Initialize(envelopeId, versionNumber, DecoratorArea.NotificationArea);
                instance.AutomationIdPrefix = "NotificationArea_";
            });
        }

        public VersionsDetailDialogViewModel CreateVersionsDetailDialogViewModel(string documentId, string identifier, string documentName, bool includeAttachments, bool enableMultiSelect, string okButtinCaption, string documentTypeFilter)
        {
            // A null documentTypeFilter is replaced with an empty string, so Initialize never
            // receives null for it.
            return container.Resolve<VersionsDetailDialogViewModel>(instance => instance.Initialize(documentId, identifier, documentName, includeAttachments, enableMultiSelect, okButtinCaption, documentTypeFilter ?? string.Empty));
        }

        public VersionsDetailDialogViewModel CreateVersionsDetailDialogViewModelForNotificationArea(string documentId, string identifier, string documentName, bool includeAttachments, bool enableMultiSelect, string okButtinCaption, string documentTypeFilter, bool isDocumentCheckedOut)
        {
            return container.Resolve<VersionsDetailDialogViewModel>(instance =>
            {
                // Same initialization as CreateVersionsDetailDialogViewModel, including the
                // null-to-empty filter rule, plus the NotificationArea decorator.
                instance.Initialize(documentId, identifier, documentName, includeAttachments, enableMultiSelect, okButtinCaption, documentTypeFilter ?? string.Empty, DecoratorArea.NotificationArea);
            });
        }

        /// <summary>
        /// Create the compare documents view model.
        /// </summary>
        /// <param name="compareDocumentsData">The data to be compared in CTEs.</param>
        /// <returns>A new instance of CompareDocumentsItemViewModel</returns>
        public CompareDocumentsItemViewModel CreateCompareDocumentsItemViewModel(CompareDocumentsData compareDocumentsData)
        {
            // The comparison data is passed as is.
            return container.Resolve<CompareDocumentsItemViewModel>(instance => instance.Initialize(compareDocumentsData));
        }

        public AdvancedSearchDialogViewModel CreateAdvancedSearchDialogViewModel(SearchRequest searchRequest, bool showExtendedDocumentTypesFilters)
        {
            // The search request and extended-filters flag go directly to the dialog;
            // CreateAdvancedSearchParametersViewModel builds the parameters part with its sub-view
            // models.
            return container.Resolve<AdvancedSearchDialogViewModel>(instance => instance.Initialize(searchRequest, showExtendedDocumentTypesFilters));
        }

        public AdvancedSearchParametersViewModel CreateAdvancedSearchParametersViewModel(SearchRequest searchRequest, bool showExtendedDocumentTypesFilters)
        {
            // All sub-view models are resolved while Initialize's arguments are evaluated, so they
            // exist before Initialize runs. The two DateRangeViewModel arguments come from
            // separate Resolve calls. The extensions filter receives the extended-types flag, and
            // the locations filter is initialized without arguments.
            return container.Resolve<AdvancedSearchParametersViewModel>(instance => instance.Initialize(
                searchRequest,
                container.Resolve<DateRangeViewModel>(),
                container.Resolve<DateRangeViewModel>(),
                container.Resolve<ExtensionsFilterViewModel>(model => model.Initialize(showExtendedDocumentTypesFilters)),
                container.Resolve<FlexStoreLocationsFilterViewModel>(model => model.Initialize())
                ));
        }

        public ModifyAccessDialogViewModel CreateModifyAccessDialogViewModel(
            string cabinetId,
            StorageItemInfo initialAccessSource,
            NdSecurityTemplate sourceSecurityTemplate,
            IList<ProfileValue> profileValues,
            bool isContainerModifyAccess)
        {
            // A null security template becomes null permissions, and null profile values become an
            // empty list, so Initialize always receives a list.
            return container.Resolve<ModifyAccessDialogViewModel>(instance =>
                instance.Initialize(
                    cabinetId,
                    initialAccessSource,
                    sourceSecurityTemplate?.Permissions,
                    profileValues ?? new List<ProfileValue>(),
                    isContainerModifyAccess));
        }

        /// <summary>
        /// Builds a permission row from a document permission; the overload below builds one from
        /// an access list entry plus an explicit level.
        /// </summary>
        public PermissionListItemViewModel CreatePermissionListItemViewModel(NdDocumentPermission permission)
        {
            return container.Resolve<PermissionListItemViewModel>(instance => instance.Initialize(permission));
        }
        public PermissionListItemViewModel CreatePermissionListItemViewModel(IAccessListItem accessListItem, AccessLevel accessLevel)
        {
            return container.Resolve<PermissionListItemViewModel>(instance => instance.Initialize(accessListItem, accessLevel));
        }

        /// <summary>
        /// One user row in the access list, built from the user info DTO.
        /// </summary>
        public UserAccessListItemViewModel CreateUserAccessListItemViewModel(NdUserInfo userInfo)
        {
            return container.Resolve<UserAccessListItemViewModel>(instance => instance.Initialize(userInfo));
        }

        /// <summary>
        /// A group row can be built from a user group or, in the overload below, from cabinet info.
        /// </summary>
        public GroupAccessListItemViewModel CreateGroupAccessListItemViewModel(UserGroup userGroup)
        {
            return container.Resolve<GroupAccessListItemViewModel>(instance => instance.Initialize(userGroup));
        }
        public GroupAccessListItemViewModel CreateGroupAccessListItemViewModel(CabinetInfo cabinetInfo)
        {
            return container.Resolve<GroupAccessListItemViewModel>(instance => instance.Initialize(cabinetInfo));
        }

        /// <summary>
        /// Create the FreezAclConfirmationDialogViewModel.
        /// </summary>
        /// <returns>A new instance of the FreezAclConfirmationDialogViewModel</returns>
        public FreezAclConfirmationDialogViewModel CreateFreezAclConfirmationDialogViewModel()
        {
            // Resolved with no initialization; the dialog needs no input from the caller.
            return container.Resolve<FreezAclConfirmationDialogViewModel>();
        }

        #region Raster Export
        /// <summary>
        /// Generic over the value type, so one method serves every raster export combo box.
        /// </summary>
        public ComboBoxViewModel<TValue> CreateComboBoxViewModel<TValue>()
        {
            return container.Resolve<ComboBoxViewModel<TValue>>();
        }
        public RasterExportDialogViewModel CreateRasterExportDialogViewModel()
        {
            return container.Resolve<RasterExportDialogViewModel>();
        }

        /// <summary>
        /// The color is passed to Initialize; the color value format is defined by
        /// ColorPickerViewModel.
        /// </summary>
        public ColorPickerViewModel CreateColorPickerViewModel(uint color)
        {
            return container.Resolve<ColorPickerViewModel>(instance =>
            {
                instance.Initialize(color);
            });
        }

        public ColorPickerComboboxViewModel CreateColorPickerComboboxViewModel()
        {
            return container.Resolve<ColorPickerComboboxViewModel>();
        }

        /// <summary>
        /// Sets OleColor directly instead of calling an Initialize method.
        /// </summary>
        public ColorItemViewModel CreateColorItemViewModel(uint color)
        {
            return container.Resolve<ColorItemViewModel>(instance =>
            {
                instance.OleColor = color;
            });
        }
        #endregion Raster Export

        /// <summary>
        /// Create document locations viewModel.
        /// </summary>
        /// <returns>Document locations instance</returns>
        public DocumentLocationsSectionViewModel CreateDocumentLocationsSectionViewModel()
        {
            return container.Resolve<DocumentLocationsSectionViewModel>();
        }

        /// <summary>
        /// The parent argument links each location node to the node above it in the locations tree.
        /// </summary>
        public DocumentLocationItemViewModel CreateDocumentLocationsItemViewModel(LocationsTree containerInfo, DocumentLocationItemViewModel parent)
        {
            return container.Resolve<DocumentLocationItemViewModel>(instance => instance.Initialize(containerInfo, parent));
        }

        public HomeColumnViewModel CreateHomeColumnItemViewModel()
        {
            return container.Resolve<HomeColumnViewModel>();
        }

        public HomeSectionItemViewModel CreateHomeSectionItemViewModel()
        {
            return container.Resolve<HomeSectionItemViewModel>();
        }

        /// <summary>
        /// storageItemInfo must not be null, since its ItemType is read immediately. A Document
        /// item must also be a FileNameInfo, because it is cast to read Name and Extension. Every
        /// other type takes the container branch.
        /// </summary>
        public EnvelopeListItemViewModel CreateHomeListItemViewModel(StorageItemInfo storageItemInfo, HomeSectionItemViewModel parent, IEventStream eventStream, IExceptionLogger exceptionLogger)
        {
            if (storageItemInfo.ItemType == StorageItemType.Document)
            {
                return this.container.Resolve<HomeDocumentListItemViewModel>(instance =>
                {
                    instance.Initialize(storageItemInfo.Id, storageItemInfo.Identifier, ((FileNameInfo)storageItemInfo).Name, ((FileNameInfo)storageItemInfo).Extension);
                    // The document name view model is built with the item's id, version and
                    // current name. DisposeWith ties it, and the subscriptions it owns, to the
                    // list item's lifetime.
                    DocumentNameViewModel documentNameViewModel = this.CreateDocumentNameViewModel(storageItemInfo.Id, storageItemInfo.Version, eventStream, exceptionLogger, ((FileNameInfo)storageItemInfo).Name);
                    documentNameViewModel.DisposeWith(instance);
                    instance.DocumentNameViewModel = documentNameViewModel;
                    instance.Parent = parent;
                });
            }

            // Non-document items become container rows, using the same name-then-context-menu
            // order as the container helpers.
            return this.container.Resolve<HomeContainerListItemViewModel>(instance =>
            {
                var containerNameViewModel = this.CreateContainerNameViewModel(instance, storageItemInfo);
                // Entering edit mode pushes a message carrying the name view model, and leaving it
                // pushes one with a null editor, so listeners see a single active editor or none.
                // When eventStream is null, nothing is pushed, and the subscription is disposed
                // with the row.
                containerNameViewModel
                    .WhenAny(viewModel => viewModel.IsInEditMode, viewModel => viewModel)
                    .SubscribeUISafe(change => eventStream?.Push(new ActivityCenterNameEditorActivativitedMessage{ NameEditorViewModel = change.Value ? change.Sender : null }), exceptionLogger)
                    .DisposeWith(instance);

                // The context menu depends on the name view model, so it is created after it and
                // before InitializeDependencies and Initialize.
                var containerContextMenuViewModel = this.CreateContainerContextMenuViewModel(instance, containerNameViewModel, storageItemInfo);
                instance.InitializeDependencies(containerContextMenuViewModel, containerNameViewModel);

                instance.Initialize(storageItemInfo);
                instance.Parent = parent;
            });
        }

        /// <summary>
        /// Synchronization state decides two properties together. For example,
        /// isSynchronizationInProgress true gives IsProgressBarVisible true and IsEnabled false,
        /// while false gives a hidden progress bar and an enabled row.
        /// </summary>
        public CachedDocumentVersionListItemViewModel CreateCachedDocumentVersionListItemViewModel(string envelopeId, string documentIdentifier, string documentName, int version, string versionLabel, string versionExtension, long lastModifiedTicks, bool isSynchronizationInProgress, IEventStream eventStream, IExceptionLogger exceptionLogger)
        {
            return container.Resolve<CachedDocumentVersionListItemViewModel>(instance =>
            {
                // The document name view model is created after the row's own Initialize, gets the
                // same envelope id and version, and is disposed with the row.
                instance.Initialize(envelopeId, documentIdentifier, documentName, version, versionLabel, versionExtension, lastModifiedTicks);
                var documentNameViewModel = this.CreateDocumentNameViewModel(envelopeId, version, eventStream, exceptionLogger, documentName);
                documentNameViewModel.DisposeWith(instance);
                instance.DocumentNameViewModel = documentNameViewModel;
                instance.IsProgressBarVisible = isSynchronizationInProgress;
                instance.IsEnabled = !isSynchronizationInProgress;
            });
        }

        /// <summary>
        /// No initial name is passed, so the name view model's UpdateOriginalName step is skipped
        /// and the name comes from its own Initialize.
        /// </summary>
        public DocumentVersionNotificationViewModel CreateDocumentVersionNotificationViewModel(string envelopeId, int version, string versionLabel, IEventStream eventStream, IExceptionLogger exceptionLogger)
        {
            return container.Resolve<DocumentVersionNotificationViewModel>(instance =>
            {
                instance.Initialize(envelopeId, version, versionLabel);
                var documentNameViewModel = this.CreateDocumentNameViewModel(envelopeId, version, eventStream, exceptionLogger);
                documentNameViewModel.DisposeWith(instance);
                instance.DocumentNameViewModel = documentNameViewModel;
            });
        }

        public ContainerProfileDetailsDialogViewModel CreateContainerProfileDetailsDialogViewModel(StorageItemInfo storageItemInfo)
        {
            // Only the storage item is needed to initialize the profile details dialog.
            return this.container.Resolve<ContainerProfileDetailsDialogViewModel> (instance => instance.Initialize(storageItemInfo));
        }

        /// <summary>
        /// Builds a document name editor wired to the activity center. Its three subscriptions are
        /// owned by the editor itself, and callers then tie the editor to their own view model with
        /// DisposeWith. Subscriptions are attached before Initialize.
        /// </summary>
        private DocumentNameViewModel CreateDocumentNameViewModel(string envelopeId, int? versionNumber, IEventStream eventStream, IExceptionLogger exceptionLogger, string initialDocumentName = null)
        {
            var documentNameViewModel = this.container.Resolve<DocumentNameViewModel>();
            // Set on every editor this helper creates, before Initialize.
            documentNameViewModel.CheckItemIsDeletedBeforeRenaming = true;

            // Pushes the editor when edit mode turns on and a null editor when it turns off, as
            // the home container rows also do.
            documentNameViewModel
                .WhenAny(viewModel => viewModel.IsInEditMode, viewModel => viewModel)
                .SubscribeUISafe(change => eventStream?.Push(new ActivityCenterNameEditorActivativitedMessage{ NameEditorViewModel = change.Value ? change.Sender : null }), exceptionLogger)
                .DisposeWith(documentNameViewModel);

            // When renaming finishes, the original name is published with IsRenamingInProgress
            // false and UpdateOriginalName true. The sender is cast back to DocumentNameViewModel
            // to read EnvelopeId.
            documentNameViewModel
                .RenamingFinishedCommand
                .SubscribeUISafe(viewModel => eventStream?.Push(new ActivityCenterActualizeDocumentNameMessage{ DocumentEnvelopeId = ((DocumentNameViewModel)viewModel).EnvelopeId, DocumentName = viewModel.OriginalName, IsRenamingInProgress = false, UpdateOriginalName = true}), exceptionLogger)
                .DisposeWith(documentNameViewModel);

            // When renaming starts, the name currently being edited is published with
            // IsRenamingInProgress true and UpdateOriginalName false, the opposite flags to the
            // finished message.
            documentNameViewModel
                .RenamingStartedCommand
                .SubscribeUISafe(viewModel => eventStream?.Push(new ActivityCenterActualizeDocumentNameMessage{ DocumentEnvelopeId = ((DocumentNameViewModel)viewModel).EnvelopeId, DocumentName = viewModel.Name, IsRenamingInProgress = true, UpdateOriginalName = false}), exceptionLogger)
                .DisposeWith(documentNameViewModel);

            // A version of 0 is treated as no version. For example, 0 becomes null, 3 stays 3, and
            // null stays null.
            documentNameViewModel.Initialize(envelopeId, versionNumber == 0 ? null : versionNumber);

            // An initial name is applied only when it is non-empty; null or empty leaves the name
            // from Initialize unchanged.
            if (!string.IsNullOrEmpty(initialDocumentName))
            {
                documentNameViewModel.UpdateOriginalName(initialDocumentName);
            }

            return documentNameViewModel;
        }

        /// <summary>
        /// Creates the container name editor and disposes it with the given parent. When renaming
        /// finishes, the new OriginalName is written back into containerInfo.Name, so the same
        /// StorageItemInfo object the caller holds is updated. This subscription uses plain
        /// Subscribe, without an exception logger.
        /// </summary>
        private ContainerNameViewModel CreateContainerNameViewModel(IHierarchicalDisposable parentDisposable, StorageItemInfo containerInfo)
        {
            var containerNameViewModel = this.container.Resolve<ContainerNameViewModel>();
            containerNameViewModel.InitializeContainerData(containerInfo);
            containerNameViewModel.DisposeWith(parentDisposable);
            containerNameViewModel.RenamingFinishedCommand
                .Subscribe(viewModel =>
                {
                    // A null containerInfo skips the write-back, but the editor is still created
                    // and initialized with it.
                    if (containerInfo != null)
                    {
                        containerInfo.Name = viewModel.OriginalName;
                    }
                }).DisposeWith(parentDisposable);

            return containerNameViewModel;
        }

        /// <summary>
        /// The name view model is supplied before the container data, and the menu is disposed with
        /// the same parent as the name editor.
        /// </summary>
        private ContainerContextMenuViewModel CreateContainerContextMenuViewModel(IHierarchicalDisposable parentDisposable, ContainerNameViewModel containerNameViewModel, StorageItemInfo containerInfo)
        {
            var containerContextMenuViewModel = this.container.Resolve<ContainerContextMenuViewModel>();
            containerContextMenuViewModel.InitializeDependencies(containerNameViewModel);
            containerContextMenuViewModel.InitializeContainerData(containerInfo);
            containerContextMenuViewModel.DisposeWith(parentDisposable);

            return containerContextMenuViewModel;
        }

        /// <summary>
        /// Shared path for navigation container items. The name and context menu view models are
        /// built and injected through InitializeDependencies before the type-specific
        /// initializeAction runs, so that action can rely on them. The result is returned as the
        /// NdContainerItemViewModel base type.
        /// </summary>
        private NdContainerItemViewModel CreateNdContainerItemViewModel<T>(StorageItemInfo containerInfo, Action<T> initializeAction)
            where T : NdContainerItemViewModel
        {
            var model = this.container.Resolve<T>(instance =>
            {
                var containerNameViewModel = this.CreateContainerNameViewModel(instance, containerInfo);
                var containerContextMenuViewModel = this.CreateContainerContextMenuViewModel(instance, containerNameViewModel, containerInfo);
                instance.InitializeDependencies(containerContextMenuViewModel, containerNameViewModel);
                initializeAction(instance);
            });

            return model;
        }

        /// <summary>
        /// Resolves any lookup tab type the caller names, without initialization.
        /// </summary>
        public T GeLookupTabViewModel<T>() where T : LookupTabViewModel
        {
            return this.container.Resolve<T>();
        }

        /// <summary>
        /// Create repository item view model.
        /// </summary>
        /// <returns>RepositoryItemViewModel instance</returns>
        public RepositoryItemViewModel CreateRepositoryItemViewModel(StorageItemInfo info)
        {
            // The repository item is initialized with a null parent, unlike the Repository case of
            // CreateNavigationItem, which passes the caller's parent.
            return container.Resolve<RepositoryItemViewModel>(instance => instance.Initialize(info, null));
        }

        /// <summary>
        /// Create the OfflineModeOverlayViewModel.
        /// </summary>
        /// <returns>OfflineModeOverlayViewModel instance</returns>
        public OfflineModeOverlayViewModel GetOfflineModeOverlayViewModel()
        {
            // Resolved without initialization.
            return this.container.Resolve<OfflineModeOverlayViewModel>();
        }

        /// <summary>
        /// finishAction is handed to Initialize after Resolve returns; it takes a bool.
        /// </summary>
        public SecuredLinkOptionsViewModel CreateSecuredLinkOptionsViewModel(Action<bool> finishAction)
        {
            var securedLinkOptionsViewModel = this.container.Resolve<SecuredLinkOptionsViewModel>();
            securedLinkOptionsViewModel.Initialize(finishAction);

            return securedLinkOptionsViewModel;
        }

        /// <summary>
        /// Create Confirm leaving Uploed Screen ViewModel.
        /// </summary>
        /// <returns>A new instance of ConfirmLeavingViewModel</returns>
        public ConfirmLeavingViewModel CreateConfirmLeavingViewModel()
        {
            // Resolved without initialization; the confirmation needs no caller data.
            return container.Resolve<ConfirmLeavingViewModel>();
        }

        /// <summary>
        /// Create document import viewModel.
        /// </summary>
        /// <returns>Created document import viewModel</returns>
        public DocumentImportTreeViewModel CreateDocumentImportTreeViewModel()
        {
            // The document import screens below are all resolved without initialization, so any
            // setup they need happens inside the view models or in later calls by the caller.
            return container.Resolve<DocumentImportTreeViewModel>();
        }

        /// <summary>
        /// Create document import final screen viewModel.
        /// </summary>
        /// <returns>Created document import final screen viewModel</returns>
        public DocumentImportFinalScreenViewModel CreateDocumentImportFinalScreenViewModel()
        {
            return container.Resolve<DocumentImportFinalScreenViewModel>();
        }

        /// <summary>
        /// Create DocumentImportDetailsScreenViewModel
        /// </summary>
        /// <returns>Created DocumentImportDetailsScreenViewModel</returns>
        public DocumentImportDetailsScreenViewModel CreateDocumentImportDetailsScreenViewModel()
        {
            return container.Resolve<DocumentImportDetailsScreenViewModel>();
        }

        /// <summary>
        /// Create Failed item viewModel.
        /// </summary>
        /// <returns>Created Failed item viewModel.</returns>
        public FailedItemViewModel CreateFailedItemViewModel()
        {
            // One entry for a failed import item, left for the caller to fill.
            return container.Resolve<FailedItemViewModel>();
        }

        /// <summary>
        /// Create Failed to add dialogs viewModel
        /// </summary>
        /// <returns>Created Failed to add dialogs viewModel.</returns>
        public FailedToAddDialogViewModel CreateFailedToAddDialogViewModel()
        {
            return container.Resolve<FailedToAddDialogViewModel>();
        }

        /// <summary>
        /// Create queued sessions screen viewModel.
        /// </summary>
        /// <returns>Created queued sessions screen viewModel.</returns>
        public DocumentImportQueuedSessionsScreenViewModel CreateDocumentImportQueuedSessionsScreenViewModel()
        {
            return container.Resolve<DocumentImportQueuedSessionsScreenViewModel>();
        }

        /// <summary>
        /// Create import session item
        /// </summary>
        /// <param name="importSession">import session model</param>
        /// <returns>Created import session viewModel</returns>
        public DocumentImportSessionItemViewModel CreateDocumentImportSessionItemViewModel(ImportSessionShort importSession)
        {
            // The import session is applied with SetImportSession after Resolve returns, not
            // through an initializer.
            var viewModel = container.Resolve<DocumentImportSessionItemViewModel>();
            viewModel.SetImportSession(importSession);
            return viewModel;
        }

        /// <summary>
        /// Create root item errors dialog viewModel.
        /// </summary>
        /// <returns>Created root item errors dialog viewModel.</returns>
        public RootItemErrorsDialogViewModel GetRootItemErrorsDialogViewModel()
        {
            // Dialog listing root item errors; the entries come from
            // GetRootItemErrorEntryViewModel below.
            return container.Resolve<RootItemErrorsDialogViewModel>();
        }

        /// <summary>
        /// Root item error entry viewModel
        /// </summary>
        /// <returns>Root item error entry viewModel</returns>
        public RootItemErrorEntryViewModel GetRootItemErrorEntryViewModel()
        {
            // A single error entry for the root item errors dialog, resolved without
            // initialization.
            return container.Resolve<RootItemErrorEntryViewModel>();
        }

        /// <summary>
        /// Create import session operation confirmation popup ViewModel.
        /// </summary>
        /// <returns>DocumentImportSessionOperationConfirmationPopupViewModel instance.</returns>
        public DocumentImportSessionOperationConfirmationPopupViewModel CreateDocumentImportSessionOperationConfirmationPopupViewModel()
        {
            // Resolved without initialization, like the other import screens.
            return container.Resolve<DocumentImportSessionOperationConfirmationPopupViewModel>();
        }
    }
}
