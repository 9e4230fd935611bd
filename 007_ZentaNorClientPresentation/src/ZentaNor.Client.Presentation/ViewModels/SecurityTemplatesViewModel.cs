/*
 * A view model for choosing a security template for a cabinet item and for editing access through
 * a modify-access dialog. LoadSecurityTemplates must run first: it stores the cabinet id and
 * access source that the refresh command, the dialog and the DLP check then reuse. It fetches
 * templates in the background and puts a private-access template first. A dialog result becomes a
 * single custom template that is selected and kept only while it stays selected. Whether selection
 * and editing are enabled is worked out by InvalidateEnabledState, from share rights on the item
 * and from required profile attributes; that list is shared across threads under
 * profileAttributesLock.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.Infrastructure;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.ModifyAccess;
using ZentaNor.IoC;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using ReactiveUI;
using System.Reactive.Concurrency;
using NdSecurityTemplate = ZentaNor.Rest.Client.DTO.NdSecurityTemplate;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class SecurityTemplatesViewModel : ViewModelReactiveObject
    {
        #region Private Fields

        private readonly ICabinetManagementAdapter cabinetManagementAdapter;
        private readonly IEchoingServiceAdapter echoingServiceAdapter;
        private readonly IExceptionLogger logger;
        private readonly ViewModelFactory viewModelFactory;
        private readonly IDialogFactory dialogFactory;
        private readonly IDlpRuleChecker dlpRuleChecker;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IModifyAccessHelper modifyAccessHelper;

        private ObservableCollection<NdSecurityTemplate> securityTemplates;
        /// <summary>
        /// Holds the template built from a modify-access dialog result; there is at most one, and
        /// it is dropped when any other template is selected.
        /// </summary>
        private NdSecurityTemplate selectedSecurityTemplate;
        private NdSecurityTemplate customSecurityTemplate;

        /// <summary>
        /// Null means there is no freeze choice to pass on; SetAccess sets it and any change of
        /// selection away from the custom template clears it.
        /// </summary>
        private bool? freezeAcl;

        private bool isSecurityTemplatesLoading;
        private bool isSecurityTemplatesLoaded;
        private bool isSecurityTemplatesEnabled;
        private bool showSecurityTemplates;
        private string securityTemplatesDisabledToolTip;

        /// <summary>
        /// Both are set by LoadSecurityTemplates and read later by the refresh command, the dialog
        /// and the DLP check; UpdateInitialAccessSource replaces only the source.
        /// </summary>
        private string cabinetId;
        private StorageItemInfo initialAccessSource;

        #endregion

        #region Profile Attributes state

        /// <summary>
        /// Written by UpdateProfileAttributes and read by the ModifyAccessCommand pipeline, so
        /// every access goes through profileAttributesLock.
        /// </summary>
        private List<ProfileAttributeViewModel> profileAttributes;
        private readonly object profileAttributesLock = new object();
        /// <summary>
        /// Holds one subscription for each watched attribute property; the old ones are disposed
        /// whenever the attribute list is replaced.
        /// </summary>
        private readonly List<IDisposable> profileAttributesSubscriptions;
        private bool areProfilesLoading;

        #endregion

        #region Commands

        public IReactiveCommand<object> RefreshSecurityTemplatesCommand { get; private set; }

        public IReactiveCommand<object> ModifyAccessCommand { get; private set; }

        #endregion

        #region Public Properties

        public string SecurityTemplatesDisabledToolTip
        {
            get => securityTemplatesDisabledToolTip;
            set => this.RaiseAndSetIfChanged(ref securityTemplatesDisabledToolTip, value);
        }

        public bool IsSecurityTemplatesEnabled
        {
            get => isSecurityTemplatesEnabled;
            set => this.RaiseAndSetIfChanged(ref isSecurityTemplatesEnabled, value);
        }

        public ObservableCollection<NdSecurityTemplate> SecurityTemplates
        {
            get => securityTemplates;
            private set => this.RaiseAndSetIfChanged(ref securityTemplates, value);
        }

        public bool IsSecurityTemplatesLoading
        {
            get => isSecurityTemplatesLoading;
            set => this.RaiseAndSetIfChanged(ref isSecurityTemplatesLoading, value);
        }

        public bool IsSecurityTemplatesLoaded
        {
            get => isSecurityTemplatesLoaded;
            set => this.RaiseAndSetIfChanged(ref isSecurityTemplatesLoaded, value);
        }

        public NdSecurityTemplate SelectedSecurityTemplate
        {
            get => selectedSecurityTemplate;
            set => this.RaiseAndSetIfChanged(ref selectedSecurityTemplate, value);
        }

        public bool ShowSecurityTemplates
        {
            get => showSecurityTemplates;
            set => this.RaiseAndSetIfChanged(ref showSecurityTemplates, value);
        }

        public bool? FreezeAcl
        {
            get => freezeAcl;
            set => this.RaiseAndSetIfChanged(ref freezeAcl, value);
        }

        #endregion

        public SecurityTemplatesViewModel(
            ICabinetManagementAdapter cabinetManagementAdapter,
            IExceptionLogger exceptionLogger,
            IEchoingServiceAdapter echoingServiceAdapter,
            ViewModelFactory viewModelFactory,
            IDialogFactory dialogFactory,
            IDlpRuleChecker dlpRuleChecker,
            IModifyAccessHelper modifyAccessHelper
        )
        {
            this.cabinetManagementAdapter = cabinetManagementAdapter;
            logger = exceptionLogger;
            this.echoingServiceAdapter = echoingServiceAdapter;
            this.viewModelFactory = viewModelFactory;
            this.dialogFactory = dialogFactory;
            this.dlpRuleChecker = dlpRuleChecker;
            this.modifyAccessHelper = modifyAccessHelper;
            this.exceptionLogger = exceptionLogger;

            profileAttributesSubscriptions = new List<IDisposable>();
            profileAttributes = new List<ProfileAttributeViewModel>();

            RefreshSecurityTemplatesCommand = ReactiveCommand.Create();
            // Refresh reuses the last cabinet id and source passed to LoadSecurityTemplates; until
            // that first call both are null.
            RefreshSecurityTemplatesCommand.SubscribeUISafe(_ => LoadSecurityTemplates(cabinetId, initialAccessSource), logger)
                .DisposeWith(this);

            // The command can run only while IsSecurityTemplatesEnabled is true, and that value is
            // observed on the UI thread.
            ModifyAccessCommand = ReactiveCommand.Create(this.WhenAnyValue(viewModel => viewModel.IsSecurityTemplatesEnabled).ObserveOnUI());

            // Disabling first stops a second dialog from being opened; SetAccess turns enabling
            // back on when the dialog yields. Switch keeps only the newest dialog observable.
            ModifyAccessCommand.Do(_ => IsSecurityTemplatesEnabled = false)
                .Select(_ =>
                {
                    var attributes = new List<ProfileValue>();
                        
                    // The attributes are copied under the lock, so the dialog gets a stable
                    // snapshot even if UpdateProfileAttributes replaces the list at the same time.
                    lock (profileAttributesLock)
                    {
                        if (profileAttributes != null)
                        {
                            // ParentId and ParentValue stay null for attributes without a parent
                            // view model.
                            attributes.AddRange(profileAttributes.Select(attr => new ProfileValue
                            {
                                AttributeId = attr.Model.Id.ToString(),
                                Value = attr.AttributeValue,
                                ParentId = attr.ParentViewModel?.Model.Id.ToString(),
                                ParentValue = attr.ParentViewModel?.AttributeValue
                            }));
                        }
                    }

                    return modifyAccessHelper.ShowModifyAccessDialog(cabinetId, initialAccessSource, SelectedSecurityTemplate, attributes);
                })
                .Switch()
                .SubscribeUISafe(SetAccess, logger)
                .DisposeWith(this);

            // Only document sources are checked. The DLP rule runs off the UI thread through
            // Observable.Start, and Switch keeps only the check for the latest selection. Enabling
            // is turned off while the check runs and restored by InvalidateEnabledState.
            this.WhenAnyValue(i => i.SelectedSecurityTemplate)
                .Where(value => value != null && initialAccessSource?.ItemType == StorageItemType.Document)
                .Do(a => { IsSecurityTemplatesEnabled = false; })
                .Select(_ => Observable.Start(() =>
                    dlpRuleChecker.CheckRule(
                            new EnvelopeIdDescription
                            {
                                StringRepresentation = initialAccessSource.Id,
                                VersionNumber = initialAccessSource.Version
                            },
                            DlpRules.RightsChange)
                        .ToResult()))
                .Switch()
                .SubscribeUISafe(result =>
                {
                    InvalidateEnabledState();
                    if (!result.HasPassed)
                    {
                        // If the rule fails, the selection is cleared. The null value is filtered
                        // out above, so this does not start another check.
                        SelectedSecurityTemplate = null;
                        DlpHelper.ShowViolationMessage(result, dialogFactory);
                    }
                }, exceptionLogger);

            //reset to default template if custom is not selected
            this.WhenAnyValue(i => i.SelectedSecurityTemplate)
                .Where(value => value != customSecurityTemplate)
                .SubscribeUISafe(a =>
                {
                    // Once selection leaves the custom template, the dialog's permissions and
                    // freeze choice are dropped, so edits last only while the custom entry stays
                    // selected.
                    FreezeAcl = null;
                    SecurityTemplates?.Remove(customSecurityTemplate);
                    customSecurityTemplate = null;
                }, exceptionLogger).DisposeWith(this);
        }

        /// <summary>
        /// Runs with the dialog result. A null result only turns enabling back on and leaves the
        /// templates and FreezeAcl as they were.
        /// </summary>
        private void SetAccess(ModifyAccessDialogViewModel modifyAccessDialogViewModel)
        {
            IsSecurityTemplatesEnabled = true;

            if (modifyAccessDialogViewModel != null)
            {
                if (customSecurityTemplate != null)
                {
                    // An existing custom template is updated in place; Permissions is a lazy
                    // Select over the dialog's PermissionListItems.
                    customSecurityTemplate.Permissions =
                        modifyAccessDialogViewModel.PermissionListItems.Select(i => i.NdDocumentPermission);
                }
                else
                {
                    customSecurityTemplate = new NdSecurityTemplate
                    {
                        Name = Resources.CustomSecurityTemplateName,
                        Permissions =
                            modifyAccessDialogViewModel.PermissionListItems.Select(i => i.NdDocumentPermission)
                    };

                    if (SecurityTemplates == null)
                        SecurityTemplates = new ObservableCollection<NdSecurityTemplate>();
                    // The custom entry goes after the first template when there is one. For
                    // example, [Private, A] becomes [Private, Custom, A]. An empty list gets it at
                    // index 0.
                    SecurityTemplates.Insert(Math.Min(1, SecurityTemplates.Count), customSecurityTemplate);
                    // customSecurityTemplate is assigned before this selection, so the reset
                    // subscription sees the value equal to it and does not remove it.
                    SelectedSecurityTemplate = customSecurityTemplate;
                }

                // When the list can be frozen but the freeze option is hidden, FreezeAcl becomes
                // null; in every other case it takes the dialog's IsAccessListFrozen.
                FreezeAcl = modifyAccessDialogViewModel.AccessListCanBeFrozen &&
                            !modifyAccessDialogViewModel.ShowFreezeAclOption
                               ? null
                               : (bool?) modifyAccessDialogViewModel.IsAccessListFrozen;
            }
        }

        public void LoadSecurityTemplates(string cabinetId, StorageItemInfo initialAccessSource)
        {
            this.cabinetId = cabinetId;
            this.initialAccessSource = initialAccessSource;

            // Clears state and disables selection before the fetch, so a stale list is not shown
            // while the new one loads.
            SecurityTemplatesDisabledToolTip = string.Empty;
            IsSecurityTemplatesLoading = true;
            IsSecurityTemplatesEnabled = false;
            SecurityTemplates = null;

            // The template fetch runs through Observable.Start. A failure is logged, the flags are
            // set for the failed case, and a null result is emitted so the subscriber below does
            // nothing.
            Observable.Start(() => cabinetManagementAdapter.GetSecurityTemplates(cabinetId))
                .Catch<OperationResult<List<NdSecurityTemplate>>, Exception>(ex =>
                {
                    logger.Log(ex);
                    IsSecurityTemplatesEnabled = false;
                    IsSecurityTemplatesLoaded = false;
                    IsSecurityTemplatesLoading = false;
                    ShowSecurityTemplates = true;
                    return Observable.Return<OperationResult<List<NdSecurityTemplate>>>(null);
                })
                .SubscribeUISafe(templates =>
                {
                    if (templates != null)
                    {
                        // The current user's id and info are read to build the private-access
                        // template; if no user info comes back, the display name passed is null.
                        var currentUserId = echoingServiceAdapter.GetCurrentUserId().ToResult();
                        var userInfo = echoingServiceAdapter.GetUserInfoById(currentUserId).ToResult();
                        var privateAccessSecurityTemplate =
                            SecurityTemplatesHelper.GetPrivateAccessTemplate(currentUserId, userInfo?.DisplayName);
                        if (privateAccessSecurityTemplate != null)
                        {
                            // With a result list, the private template is inserted at index 0. On
                            // success without a result, the list holds only the private template.
                            // In any other case SecurityTemplates stays null.
                            if (templates.HasResult)
                            {
                                templates.Result.Insert(0, privateAccessSecurityTemplate);
                                SecurityTemplates = new ObservableCollection<NdSecurityTemplate>(templates.Result);
                            }
                            else if (templates.IsSuccessful)
                            {
                                if (SecurityTemplates == null)
                                    SecurityTemplates = new ObservableCollection<NdSecurityTemplate>();
                                SecurityTemplates.Add(privateAccessSecurityTemplate);
                            }
                        }
                        else if (templates.HasResult)
                        {
                            SecurityTemplates = new ObservableCollection<NdSecurityTemplate>(templates.Result);
                        }

                        // InvalidateEnabledState runs only for successful loads. Success plus
                        // enabled with an empty list gives Loaded false; a failed result, or
                        // success while disabled, gives Loaded true.
                        if (templates.IsSuccessful && InvalidateEnabledState())
                            IsSecurityTemplatesLoaded = SecurityTemplates?.Any() ?? false;
                        else IsSecurityTemplatesLoaded = true;

                        IsSecurityTemplatesLoading = false;
                        ShowSecurityTemplates = true;
                    }
                }, logger)
                .DisposeWith(this);
        }

        /// <summary>
        /// Changes the source without reloading templates, then recomputes enabling, since document
        /// share rights depend on the source.
        /// </summary>
        public void UpdateInitialAccessSource(StorageItemInfo initialAccessSource)
        {
            this.initialAccessSource = initialAccessSource;
            InvalidateEnabledState();
        }

        public void UpdateProfileAttributes(List<ProfileAttributeViewModel> newProfileAttributes, bool isLoading)
        {
            // Every subscription from the previous list is disposed before the list is replaced,
            // so old attribute view models no longer trigger InvalidateEnabledState.
            lock (profileAttributesLock)
            {
                areProfilesLoading = isLoading;
                if (profileAttributesSubscriptions.Any())
                {
                    foreach (var subscription in profileAttributesSubscriptions)
                    {
                        subscription.Dispose();
                    }
                    profileAttributesSubscriptions.Clear();
                }

                profileAttributes.Clear();
                if (newProfileAttributes != null)
                {
                    profileAttributes.AddRange(newProfileAttributes);
                }

                // While loading, nothing is watched, and areProfilesLoading keeps enabling off
                // until a call with isLoading false.
                if (!isLoading)
                {
                    // Only required attributes can block enabling. Lookup attributes are watched
                    // on IsApplied, others on IsAttributeValueEmpty; dynamic ones are also watched
                    // on IsVisible.
                    foreach (var attribute in profileAttributes.Where(attribute => attribute.IsRequired))
                    {
                        if (attribute.UseLookup)
                        {
                            profileAttributesSubscriptions.Add(attribute
                                .ObservableForProperty(viewModel => viewModel.IsApplied)
                                .SubscribeSafe(_ => InvalidateEnabledState(), exceptionLogger));
                        }
                        else
                        {
                            profileAttributesSubscriptions.Add(attribute
                                .ObservableForProperty(viewModel => viewModel.IsAttributeValueEmpty)
                                .SubscribeSafe(_ => InvalidateEnabledState(), exceptionLogger));
                        }
                        if (attribute.Model?.Definition?.IsDynamic == true)
                        {
                            profileAttributesSubscriptions.Add(attribute
                                .ObservableForProperty(viewModel => viewModel.IsVisible)
                                .SubscribeSafe(_ => InvalidateEnabledState(), exceptionLogger));
                        }
                    }
                }

                InvalidateEnabledState();
            }
        }

        /// <summary>
        /// Recomputes IsSecurityTemplatesEnabled and its tooltip, then returns the new state. An
        /// attribute passes if it is hidden, not required, applied, or a non-lookup with a
        /// non-empty value. For example, a visible, required lookup attribute with IsApplied false
        /// fails, which disables selection. A null attribute list counts as valid.
        /// </summary>
        private bool InvalidateEnabledState()
        {
            var profileAttributesAreValid = !areProfilesLoading && 
                (profileAttributes?.All(attribute => !attribute.IsVisible || (!attribute.IsRequired || (attribute.IsRequired && 
                    (attribute.IsApplied || (!attribute.UseLookup && !attribute.IsAttributeValueEmpty)))))??true);
            var hasSharePermissionsOnItem = true;
            // Non-document sources always count as shareable. A document source that is not a
            // DocumentInfo counts as lacking both admin and share rights.
            if (initialAccessSource?.ItemType == StorageItemType.Document)
            {
                var document = initialAccessSource as DocumentInfo;
                hasSharePermissionsOnItem = document?.HasAdminPermision == true ||
                    (document?.HasSharePermision ?? false);
            }

            IsSecurityTemplatesEnabled = hasSharePermissionsOnItem && profileAttributesAreValid;
            if (IsSecurityTemplatesEnabled)
            {
                securityTemplatesDisabledToolTip = string.Empty;
            }
            else
            {
                // When profile attributes and share rights both fail, the profile message is
                // shown.
                SecurityTemplatesDisabledToolTip = !profileAttributesAreValid 
                    ? Common.Properties.Resources.UnableToModifyAccessMessageBecauseOfProfile 
                    : Common.Properties.Resources.UnableToModifyAccessMessage;
            }

            return isSecurityTemplatesEnabled;
        }

        /// <summary>
        /// Profile attribute subscriptions are disposed under the lock; base.Dispose sits in
        /// finally, so it still runs if one of them throws.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                lock (profileAttributesLock)
                {
                    foreach (var subscription in profileAttributesSubscriptions)
                    {
                        subscription.Dispose();
                    }
                    profileAttributesSubscriptions.Clear();
                    profileAttributes.Clear();
                }
            }
            finally
            {
                base.Dispose();
            }
        }
    }
}
