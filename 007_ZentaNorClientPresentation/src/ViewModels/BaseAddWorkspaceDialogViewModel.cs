/*
 * Drives a dialog that adds a workspace to a selected cabinet by collecting values for the
 * cabinet's workspace profile attributes. When the view loads, a background step fetches cabinet
 * info and directory metadata, builds a chain of attribute view models, each linked to the one
 * before it, and may pre-fill them from a retained recent location. On accept, the attributes are
 * validated and the first two values are passed to the subclass's CreateWorkspace on a background
 * thread. A not-found result opens a no-workspace dialog, another failure shows a connection
 * message, and success stores the new item and cabinet ids and then closes the dialog.
 * IsLoadingData and IsOkButtonEnable are shared busy flags that both flows set and reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Input;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ReactiveUI;
using CommonResources = ZentaNor.Client.Common.Contracts.Properties.Resources;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// Subclasses provide the actual creation call and may override InitializeDialogParameters to
    /// supply a recent-location source for pre-filling.
    /// </summary>
    public abstract class BaseAddWorkspaceDialogViewModel : DialogReactiveObject
    {
        private readonly ViewModelFactory viewModelFactory;
        private readonly IMessageProvider messageProvider;
        private readonly IEchoingServiceAdapter echoingServiceAdapter;
        private readonly IDialogFactory dialogFactory;
        private readonly IInjectionContainer container;
        private readonly IInternetConnectionAdapter internetConnectionAdapter;
        /// <summary>
        /// Shared by both flows; set true while a background load or creation is running and reset
        /// when it finishes.
        /// </summary>
        private bool isLoadingData;
        private bool isInitializationFinished;
        private bool isOkButtonEnable;
        private ReactiveList<ProfileAttributeViewModel> profileAttributeViewModels;
        private StorageItemInfo selectedCabinet;
        private string selectedCabinetText;
        /// <summary>
        /// Not read or written by any of the code here.
        /// </summary>
        private string attributesLoadedForCabinet;
        /// <summary>
        /// Non-null only while a creation request is in flight; registered in ProcessWorkspace and
        /// disposed in its Finally block.
        /// </summary>
        private IDisposable userErrorHandler;

        /// <summary>
        /// Passed to each attribute view model and also relaxes validation on accept: an invalid
        /// attribute is still accepted when all of its validation results report the closed lookup
        /// value message.
        /// </summary>
        protected bool allowClosedLookupValues;
        /// <summary>
        /// Forwarded to the view model factory for every attribute created.
        /// </summary>
        protected bool enableLookup = true;

        protected BaseAddWorkspaceDialogViewModel(
            IMessageProvider messageProvider,
            ViewModelFactory viewModelFactory,
            ICabinetManagementAdapter cabinetManagementAdapter,
            IExceptionLogger exceptionLogger,
            IEchoingServiceAdapter echoingServiceAdapter,
            IDialogFactory dialogFactory,
            IInjectionContainer container,
            IInternetConnectionAdapter internetConnectionAdapter,
            IScheduler asyncScheduler)
        {
            this.viewModelFactory = viewModelFactory;
            this.messageProvider = messageProvider;
            CabinetManagementAdapter = cabinetManagementAdapter;
            ExceptionLogger = exceptionLogger;
            this.echoingServiceAdapter = echoingServiceAdapter;
            this.dialogFactory = dialogFactory;
            this.container = container;
            this.internetConnectionAdapter = internetConnectionAdapter;
            AcceptButtonCaption = Resources.OKButtonCaption;
            isLoadingData = false;
            IsOkButtonEnable = false;

            // Runs on the injected scheduler so the initial load starts off the UI thread; no
            // can-execute observable is supplied.
            ViewLoaded = ReactiveCommand.Create(null, asyncScheduler);
            ViewLoaded.SubscribeUISafe(_ => InitializeDialogParameters(), exceptionLogger);

            // Accepting runs on the main thread scheduler because ProcessWorkspace first snapshots
            // ProfileAttributeViewModels, which the UI binds to.
            AcceptAndClose = ReactiveCommand.Create(null, RxApp.MainThreadScheduler);
            AcceptAndClose.SubscribeUISafe(_ => ProcessWorkspace(), exceptionLogger);

            // With change tracking on, the list also reports property changes of the attribute
            // view models it holds, not only additions and removals.
            ProfileAttributeViewModels = new ReactiveList<ProfileAttributeViewModel> { ChangeTrackingEnabled = true };
        }

        /// <summary>
        /// Left unset until LoadProfileAttributes succeeds; ProcessWorkspace reads its Id and
        /// RepositoryId after a successful creation.
        /// </summary>
        protected ZentaNor.Client.Common.Contracts.Models.CabinetInfo CabinetInformation { get; private set; }

        protected ICabinetManagementAdapter CabinetManagementAdapter { get; private set; }

        protected IExceptionLogger ExceptionLogger { get; private set; }

        public IReactiveCommand<object> AcceptAndClose { get; private set; }

        public string DialogTitle { get; protected set; }

        public string AcceptButtonCaption { get; protected set; }

        public string DialogSubTitle { get; protected set; }

        public ReactiveList<ProfileAttributeViewModel> ProfileAttributeViewModels
        {
            get { return profileAttributeViewModels; }
            set { this.RaiseAndSetIfChanged(ref profileAttributeViewModels, value); }
        }

        public bool IsLoadingData
        {
            get { return isLoadingData; }
            set { this.RaiseAndSetIfChanged(ref isLoadingData, value); }
        }

        public bool IsInitializationFinished
        {
            get { return isInitializationFinished; }
            set { this.RaiseAndSetIfChanged(ref isInitializationFinished, value); }
        }

        public StorageItemInfo SelectedCabinet
        {
            get { return selectedCabinet; }
            set { this.RaiseAndSetIfChanged(ref selectedCabinet, value); }
        }

        public IReactiveCommand<object> ViewLoaded { get; private set; }

        public StorageItemInfo AddedItem { get; private set; }

        public string WorkspaceRepositoryId { get; private set; }

        public string WorkspaceCabinetId { get; private set; }

        public WorkspaceRetainedAttributesViewModel SelectWorkspaceRetainedAttributesViewModel { get; set; }

        public bool IsOkButtonEnable
        {
            get { return isOkButtonEnable; }
            set { this.RaiseAndSetIfChanged(ref isOkButtonEnable, value); }
        }

        /// <summary>
        /// Called on a background thread with the first and second attribute values; a NotFound
        /// status triggers the no-workspace dialog, any other unsuccessful status the
        /// connection-issue message.
        /// </summary>
        protected abstract OperationResult<StorageItemInfo> CreateWorkspace(string cabinetId, string parentAttributeValue, string childAttributeValue);

        protected virtual void InitializeDialogParameters()
        {
            LoadProfileAttributes(null);
        }

        /// <summary>
        /// The optional function runs on a background thread and supplies the recent location that
        /// is kept on SelectWorkspaceRetainedAttributesViewModel and used to pre-fill values.
        /// </summary>
        protected void LoadProfileAttributes(Func<RecentLocationStorageInfo> getLastSuggestedWorkspaceFunc = null)
        {
            IsLoadingData = true;
            // When offline, the method returns with the OK button disabled and
            // IsInitializationFinished left unchanged, so the dialog stays uninitialized until a
            // later load.
            if (!internetConnectionAdapter.IsInternetConnected())
            {
                IsOkButtonEnable = false;
                IsLoadingData = false;
                return;
            }

            // Locks template editing and clears any earlier retained values before the reload, so
            // values from a previous cabinet are not reapplied.
            IfNotNullExtension.NullCheck(SelectWorkspaceRetainedAttributesViewModel, workspaceViewModel => workspaceViewModel.IsEditTemplateEnabled = false, false);
            IfNotNullExtension.NullCheck(SelectWorkspaceRetainedAttributesViewModel, workspaceViewModel => workspaceViewModel.RetainedAttributeValues = null, null);

            Observable.Start(() =>
                {
                    // Needs SelectedCabinet to be set; any exception here, including one from
                    // unwrapping these results, goes to the Catch below instead of the subscriber.
                    var cabinetInfo = OperationResultExtensions.ToResultOrException(CabinetManagementAdapter.GetCabinetInfo(SelectedCabinet.Id), false);
                    var directoryMetadata = OperationResultExtensions.ToResultOrException(CabinetManagementAdapter.GetProfileAttributes(SelectedCabinet, false), false);
                    var lastSuggestedWorkspaceInfo = getLastSuggestedWorkspaceFunc?.Invoke();
                    return new
                    {
                        CabinetInfo = cabinetInfo,
                        NdDirectoryMetadata = directoryMetadata,
                        LastSuggestedWorkspaceInfo = lastSuggestedWorkspaceInfo
                    };
                })
                .Catch((Exception ex) =>
                {
                    ExceptionLogger.Log(ex, true, false);
                    return Observable.Return(new
                    {
                        CabinetInfo = new ZentaNor.Client.Common.Contracts.Models.CabinetInfo(),
                        NdDirectoryMetadata = new NdDirectoryMetadata(),
                        LastSuggestedWorkspaceInfo = default(RecentLocationStorageInfo)
                    });
                })
                .SubscribeUISafe(tuple =>
                {
                    try
                    {
                        if (tuple.CabinetInfo != null && tuple.NdDirectoryMetadata != null)
                        {
                            CabinetInformation = tuple.CabinetInfo;
                            var workspaceAttributes = RecentLocationsHelper.GetWorkspaceAttributes(CabinetInformation, tuple.NdDirectoryMetadata.ProfileAttributes);
                            // Every workspace attribute is forced to single-valued, because one
                            // value per attribute is sent to CreateWorkspace.
                            workspaceAttributes.ForEach(i => i.Definition.AllowMultipleValues = false);

                            var viewModels = CreateViewModels(workspaceAttributes);
                            foreach (var viewModel in viewModels)
                            {
                                viewModel.ShowEmptyValueInEditView = true;
                                viewModel.Model.Definition.PromptIfEmpty = true;
                            }

                            // Only the first attribute opens in edit mode, so the user starts at
                            // the top of the parent-child chain.
                            IfNotNullExtension.NullCheck(viewModels.FirstOrDefault(), i => i.IsInEditMode = true, false);
                            // Replacing the contents, rather than the list instance, keeps
                            // existing bindings and change tracking on ProfileAttributeViewModels.
                            ProfileAttributeViewModels.Clear();
                            ProfileAttributeViewModels.AddRange(viewModels);

                            IfNotNullExtension.NullCheck(SelectWorkspaceRetainedAttributesViewModel, workspaceViewModel => workspaceViewModel.RetainedRecentLocationStorageInfo = tuple.LastSuggestedWorkspaceInfo, null);
                            // True only when every profile attribute of the cabinet is a workspace
                            // attribute, e.g. 2 of 2, but false for 2 of 5.
                            IfNotNullExtension.NullCheck(SelectWorkspaceRetainedAttributesViewModel, workspaceViewModel => workspaceViewModel.DoesCabinetHaveOnlyWorkspaceBasedAttributes = workspaceAttributes.Count == tuple.NdDirectoryMetadata.ProfileAttributes.Count, false);
                            ApplyProfileAttributeValuesIfExists(SelectWorkspaceRetainedAttributesViewModel?.RetainedRecentLocationStorageInfo?.ProfileAttributeValues);
                        }
                    }
                    catch (Exception e)
                    {
                        ExceptionLogger.Log(e, true, false);
                    }
                    finally
                    {
                        IsLoadingData = false;
                        IsInitializationFinished = true;
                        IsOkButtonEnable = true;
                    }
                }, ExceptionLogger)
                .DisposeWith(this);
        }

        /// <summary>
        /// Chain: validate on a background thread, stop if invalid, mark busy, create the
        /// workspace, then handle the result on the UI thread.
        /// </summary>
        private void ProcessWorkspace()
        {
            // Takes a copy so the background validation does not enumerate the bound list while
            // the UI changes it.
            var attributes = ProfileAttributeViewModels.ToList();

            Observable.Start(() =>
                {
                    // An attribute fails if its value is blank, or if it is invalid and closed
                    // lookup values are not allowed or some validation result is not the
                    // closed-value message; with no validation results, All returns true, so an
                    // invalid attribute with closed values allowed passes.
                    var invalidAttribute = attributes.FirstOrDefault(pavm =>
                        string.IsNullOrWhiteSpace(pavm.AttributeValue)
                        || !pavm.IsValid
                        && (!allowClosedLookupValues
                            || !pavm.LastValidationResults.All(item => item.Message.Equals(CommonResources.LookupValuesHasClosedValue))));

                    if (invalidAttribute != null)
                    {
                        var message = string.IsNullOrWhiteSpace(invalidAttribute.AttributeValue)
                            ? Resources.AddFavoriteWorkspaceEmptyFields
                            : Resources.InvalidAttributeValue;
                        messageProvider.ShowError(string.Format(message, invalidAttribute.Name), false, false);
                        return false;
                    }

                    return true;
                })
                .Where(i => i)
                .Do(_ =>
                {
                    IsLoadingData = true;
                    IsOkButtonEnable = false;
                })
                .Select(_ =>
                {
                    // Only the first two values are used: with attributes A, B, C, A is the parent
                    // value and B the child; with a single attribute the child is the default
                    // value.
                    var values = attributes.Select(vm => vm.Model.Value).ToList();
                    var parentAttributeValue = values.FirstOrDefault();
                    var childAttributeValue = values.Skip(1).FirstOrDefault();

                    if (userErrorHandler == null)
                    {
                        // While creation runs, every UserError raised is answered with
                        // CancelOperation, so no recovery prompt appears.
                        userErrorHandler = UserError.RegisterHandler(error => Observable.Return(RecoveryOptionResult.CancelOperation));
                    }

                    return Observable.Start(() =>
                    {
                        var createWorkspaceOperation = CreateWorkspace(SelectedCabinet.Id, parentAttributeValue, childAttributeValue);
                        GrantAccessRequestInfo grantAccessRequestInfo = null;
                        // Grant-access info is fetched only when creation returned no result; a
                        // failed lookup yields null.
                        if (!createWorkspaceOperation.HasResult)
                        {
                            grantAccessRequestInfo = OperationResultExtensions.ToResult(echoingServiceAdapter.GetWorkspaceGrantAccessRequestInfo(SelectedCabinet.Id, parentAttributeValue, childAttributeValue), null);
                        }

                        return new WorkspaceCreationResult
                        {
                            CreateWorkspaceOperation = createWorkspaceOperation,
                            GrantAccessRequestInfo = grantAccessRequestInfo
                        };
                    });
                })
                .Switch()
                .Finally(() =>
                {
                    // Runs on completion or error, whether or not creation was attempted, so the
                    // handler is removed and the busy flags are cleared each time.
                    userErrorHandler?.Dispose();
                    userErrorHandler = null;
                    IsLoadingData = false;
                    IsOkButtonEnable = true;
                })
                .SubscribeUISafe(workspaceCreationResult =>
                {
                    if (workspaceCreationResult.CreateWorkspaceOperation.Status == OperationStatus.NotFound)
                    {
                        ShowSearchResultMessageIfNeeded(workspaceCreationResult.GrantAccessRequestInfo);
                        return;
                    }

                    // Any unsuccessful status other than NotFound is shown as a connection issue.
                    if (!workspaceCreationResult.CreateWorkspaceOperation.IsSuccessful)
                    {
                        messageProvider.ShowError(internetConnectionAdapter.GetConnectionIssueMessage(), false, false);
                        return;
                    }

                    // The result and ids are stored before CloseDialogCommand runs, so code
                    // reacting to the close can read them; the close argument is always true at
                    // this point.
                    AddedItem = OperationResultExtensions.ToResult(workspaceCreationResult.CreateWorkspaceOperation, null);
                    WorkspaceCabinetId = CabinetInformation.Id;
                    WorkspaceRepositoryId = CabinetInformation.RepositoryId;
                    CloseDialogCommand.Execute(workspaceCreationResult.CreateWorkspaceOperation.IsSuccessful);
                }, ExceptionLogger)
                .DisposeWith(this);
        }

        /// <summary>
        /// Values are matched to view models by attribute Id and applied in list order; each
        /// applied value becomes the parent for the next match, e.g. values X then Y give X with
        /// parent empty and Y with parent X.
        /// </summary>
        private void ApplyProfileAttributeValuesIfExists(List<ProfileAttributeValue> attributeValuesToAutoApply)
        {
            if (attributeValuesToAutoApply == null)
            {
                return;
            }

            var parentValue = string.Empty;
            foreach (var attribute in ProfileAttributeViewModels)
            {
                // SingleOrDefault throws when two values share an Id; during loading that
                // exception is caught and logged by LoadProfileAttributes.
                var valueToApply = attributeValuesToAutoApply.Where(value => value.Id == attribute.Model.Id).SingleOrDefault();
                if (valueToApply != null)
                {
                    ((ICommand)attribute.SetValueCommand).Execute(new PretendedAttributeValueToSet
                    {
                        PretendedValue = valueToApply.Value,
                        ParentForPretendedValue = parentValue
                    });
                    // An attribute with no matching value leaves parentValue unchanged, so the
                    // next matched attribute gets the last applied value as its parent.
                    parentValue = valueToApply.Value;
                }
            }
        }

        /// <summary>
        /// Builds a linked chain in input order: the first view model has no parent, and each later
        /// one points to the view model before it.
        /// </summary>
        private List<ProfileAttributeViewModel> CreateViewModels(IList<ProfileAttribute> attributes)
        {
            var viewModels = new List<ProfileAttributeViewModel>();
            ProfileAttributeViewModel parentViewModel = null;
            foreach (var attribute in attributes)
            {
                var viewModel = viewModelFactory
                    .CreateProfileAttributeViewModel(attribute, false, enableLookup, false, allowClosedLookupValues)
                    .DisposeWith(this);
                viewModel.ParentViewModel = parentViewModel;
                viewModels.Add(viewModel);
                parentViewModel = viewModel;
            }

            return viewModels;
        }

        private void ShowSearchResultMessageIfNeeded(GrantAccessRequestInfo grantAccessRequestInfo)
        {
            // Resolves a fresh dialog view model and fills it with the no-workspace message and
            // any grant-access info, which may be null.
            var viewModel = container.Resolve<DirectoryContentIsNotAvailableDialogViewModel>(null);
            viewModel.BuildPanelContent(
                Resources.NoWorkspaceMessage,
                "pack://application:,,,/ZentaNor;component/Images/DirectoryContentIsNotAvailableImages/NoLocation.png",
                grantAccessRequestInfo);
            dialogFactory.ShowDialog<DirectoryContentIsNotAvailableDialog>(viewModel, false);
        }

        /// <summary>
        /// Carries the creation result and optional grant-access info from the background step to
        /// the UI-thread subscriber.
        /// </summary>
        private class WorkspaceCreationResult
        {
            public OperationResult<StorageItemInfo> CreateWorkspaceOperation;
            public GrantAccessRequestInfo GrantAccessRequestInfo;
        }
    }
}
