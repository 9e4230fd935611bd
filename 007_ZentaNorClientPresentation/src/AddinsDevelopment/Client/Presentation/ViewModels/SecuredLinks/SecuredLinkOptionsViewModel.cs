using ZentaNor.IoC.Interfaces;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using Resources = ZentaNor.Client.Presentation.Properties.Resources;

namespace ZentaNor.Client.Presentation.ViewModels.SecuredLinks
{
    public class SecuredLinkOptionsViewModel : ViewModelReactiveObject
    {
        private const string SUPPRESS_SECURE_LINK_COPY_ERROR_SETTING = "SuppressSecureLinkCopyError";
        private readonly IClipboardWrapper clipboardWrapper;
        private readonly IExceptionLogger exceptionLogger;
        private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
        private readonly IDlpRuleChecker dlpRuleChecker;
        private readonly IEchoingServiceAdapter echoingServiceAdapter;
        private readonly IDialogFactory dialogFactory;
        private readonly IInjectionContainer injectionContainer;
        private readonly IProcessesHelper processesHelper;
        private readonly IEmailsCreator emailsCreator;
        private readonly IRegistrySettingsReader registrySettingsReader;
        private bool isPasswordMatches;
        private SecuredLinkOptions selectedSecuredLinkOptions;
        private Tools.ObservableRangeCollection<DocumentLinkInfo> securedLinks;
        private Tools.ObservableRangeCollection<DocumentLinkInfo> prohibitedDocuments;
        private bool isDownloadAllowedChecked;
        private bool attachEnabled;
        private bool showPopup;
        private readonly PasswordBoxViewModel initialPasswordBoxViewModel;
        private readonly PasswordBoxViewModel checkPasswordBoxViewModel;
        private readonly DatePickerViewModel expirationDatePickerViewModel;
        private string attachDisabledToolTip;
        private bool isPasswordRequired;
        private bool isLoadingOverlayVisible;
        private bool showProhibitedLinksPopupWhenLoaded;
        private bool isAlwaysOfficial;
        private bool isNotifyWhenAccessedChecked;

        public bool CreateEmail { get; set; } = true;

        public SecuredLinkOptionsViewModel(IClipboardWrapper clipboardWrapper,
            IExceptionLogger exceptionLogger,
            INdFileExplorerAdapter ndFileExplorerAdapter,
            PasswordBoxViewModel initialPasswordBoxViewModel,
            PasswordBoxViewModel checkPasswordBoxViewModel,
            DatePickerViewModel expirationDatePickerViewModel,
            IDlpRuleChecker dlpRuleChecker,
            IEchoingServiceAdapter echoingServiceAdapter,
            IDialogFactory dialogFactory,
            IInjectionContainer injectionContainer,
            IProcessesHelper processesHelper,
            IEmailsCreator emailsCreator,
            IRegistrySettingsReader registrySettingsReader)
        {
            this.clipboardWrapper = clipboardWrapper;
            this.exceptionLogger = exceptionLogger;
            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
            this.initialPasswordBoxViewModel = initialPasswordBoxViewModel;
            this.checkPasswordBoxViewModel = checkPasswordBoxViewModel;
            this.expirationDatePickerViewModel = expirationDatePickerViewModel;
            this.dlpRuleChecker = dlpRuleChecker;
            this.echoingServiceAdapter = echoingServiceAdapter;
            this.dialogFactory = dialogFactory;
            this.injectionContainer = injectionContainer;
            this.processesHelper = processesHelper;
            this.emailsCreator = emailsCreator;
            this.registrySettingsReader = registrySettingsReader;

            SecuredLinks = new Tools.ObservableRangeCollection<DocumentLinkInfo>();
            ProhibitedDocuments = new Tools.ObservableRangeCollection<DocumentLinkInfo>();
        }

        public Task SetLinks(List<DocumentLinkInfo> links)
        {
            // Clears all state left over from a previous call before loading. The popup flags are
            // reset too, so a popup pending from an earlier load cannot show for this one.
            IsPasswordMatches = true;
            SetLoadingState(true);
            ProhibitedDocuments.Clear();
            SecuredLinks.Clear();

            CheckPasswordBox.EnteredPassword = string.Empty;
            InitialPasswordBox.EnteredPassword = string.Empty;
            SelectedSecuredLinkOptions = SecuredLinkOptions.None;
            IsAlwaysOfficialChecked = false;
            IsDownloadAllowedChecked = false;
            IsNotifyWhenAccessedChecked = false;
            ExpirationDatePickerViewModel.Date = null;

            ShowProhibitedLinksPopup = false;
            showProhibitedLinksPopupWhenLoaded = false;

            // Cabinet settings, DLP checks and version info are fetched with blocking calls, so
            // this runs off the UI thread. The collection and the UI state are only touched
            // afterwards, in the subscription below.
            Task loadingTask = Task.Run(() =>
            {
                UpdateSecuredLinkSettings(links);
                // Attached only after the settings are filled in. From then on, every Remove
                // action on SecuredLinks recomputes restrictions without moving the chosen
                // expiration date.
                SecuredLinks.CollectionChanged += SecuredLinks_CollectionChanged;
            });

            Observable.StartAsync(() => loadingTask)
                .SubscribeUISafe(_ =>
                {
                    AddLinks(links);

                    // All() is true for an empty sequence, so when every link was moved to
                    // ProhibitedDocuments (or none were passed) download starts checked.
                    IsDownloadAllowedChecked = SecuredLinks.All(x => x.SecuredLinkInfo.IsDownloadAllowedByDefault);
                    if (IsDownloadAllowedChecked)
                    {
                        // The backing field is written directly, so no change notification is
                        // raised for SelectedSecuredLinkOptions here.
                        selectedSecuredLinkOptions |= SecuredLinkOptions.AllowDownload;
                    }
                    else
                    {
                        selectedSecuredLinkOptions &= ~SecuredLinkOptions.AllowDownload;
                    }
                    SetLoadingState(false);
                }, exceptionLogger)
                .DisposeWith(this);

            return loadingTask;
        }

        private void SetLoadingState(bool isLoading)
        {
            // This must be set first. TryToEnableAttachButton returns early while the overlay is
            // visible, so on the way out it only runs once the flag is false.
            IsLoadingOverlayVisible = isLoading;
            if (isLoading)
            {
                AttachEnabled = false;
                AttachDisabledToolTip = null;
            }
            else
            {
                // AddLinks defers the prohibited popup while the overlay is visible. It is shown
                // here, once loading has ended.
                if (showProhibitedLinksPopupWhenLoaded)
                {
                    ShowProhibitedLinksPopup = true;
                    showProhibitedLinksPopupWhenLoaded = false;
                }

                TryToEnableAttachButton();
            }
        }

        public void Initialize(Action<bool> finishAction)
        {
            // Closing the popup empties ProhibitedDocuments, so the next popup only lists
            // documents rejected by later additions.
            this.WhenAnyValue(vm => vm.ShowProhibitedLinksPopup)
                .SubscribeUISafe(x =>
                {
                    if (!ShowProhibitedLinksPopup && ProhibitedDocuments != null && ProhibitedDocuments.Any())
                    {
                        ProhibitedDocuments.Clear();
                    }
                }, exceptionLogger)
                .DisposeWith(this);

            CopyLinkCommand = ReactiveCommand.Create(this.WhenAnyValue(
                viewModel => viewModel.AttachEnabled));
            CopyLinkCommand
                .Do(a => SetLoadingState(true))
                .Select(item => Observable.StartAsync(() => Task.Run(() =>
                {
                    // The command parameter is expected to be the DocumentLinkInfo of one row. For
                    // any other parameter, or a link without Identifier, no request is made and
                    // null is returned.
                    if (item is DocumentLinkInfo securedLinkInfo && securedLinkInfo.Identifier != null)
                    {
                        OperationResult<SecuredLinkModel> securedLink = ndFileExplorerAdapter.GetSecuredLink(securedLinkInfo.Identifier,
                            initialPasswordBoxViewModel.EnteredPassword,
                            expirationDatePickerViewModel.Date,
                            SelectedSecuredLinkOptions.HasFlag(SecuredLinkOptions.AllowDownload),
                            SelectedSecuredLinkOptions.HasFlag(SecuredLinkOptions.ForceDocumentLink)
                                ? 0
                                : securedLinkInfo.Version,
                            false,
                            SelectedSecuredLinkOptions.HasFlag(SecuredLinkOptions.CreateWatermark));
                        return securedLink;
                    }

                    return null;
                })))
                .Switch()
                .SubscribeUISafe(securedLink =>
                {
                    if (securedLink.IsSuccessful)
                    {
                        try
                        {
                            clipboardWrapper.SetText(
                                SelectedSecuredLinkOptions.HasFlag(SecuredLinkOptions.AllowDownload)
                                    ? securedLink.Result.Download
                                    : securedLink.Result.View);
                        }
                        catch (Exception ex)
                        {
                            // With the registry setting on, a clipboard failure is only logged and
                            // the link counts as copied. Otherwise the overlay is cleared before
                            // rethrowing, because the SetLoadingState(false) call at the end of
                            // the handler is skipped.
                            if (registrySettingsReader.ReadBooleanValue(SUPPRESS_SECURE_LINK_COPY_ERROR_SETTING, false))
                            {
                                exceptionLogger.Log(ex);
                            }
                            else
                            {
                                SetLoadingState(false);
                                throw;
                            }
                        }
                    }
                    else
                    {
                        dialogFactory.ShowMessageBox(securedLink.StatusMessage,
                            Resources.ErrorCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    SetLoadingState(false);
                }, exceptionLogger)
                .DisposeWith(this);

            CopyLinksCommand = ReactiveCommand.Create(this.WhenAnyValue(
                viewModel => viewModel.AttachEnabled));
            CopyLinksCommand
                .Do(a => SetLoadingState(true))
                .Select(a => Observable.StartAsync(() => Task.Run(() =>
                {
                    // The background part returns null on success or the error message on failure.
                    // The subscriber tells the two apart by null.
                    try
                    {
                        GetSecuredLinks();
                        return null;
                    }
                    catch (Exception ex)
                    {
                        exceptionLogger.Log(ex);
                        return ex.Message;
                    }
                })))
                .Switch()
                .SubscribeUISafe(a =>
                 {
                     if (a != null)
                     {
                         SetLoadingState(false);
                         dialogFactory.ShowMessageBox(a, Resources.ErrorCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                         return;
                     }
                     try
                     {
                         // Each link's Link or DownloadLink is filled in by GetSecuredLinks just
                         // before this runs. They are joined with single spaces, in collection
                         // order.
                         clipboardWrapper.SetText(string.Join(" ", SecuredLinks.Select(x =>
                             SelectedSecuredLinkOptions.HasFlag(SecuredLinkOptions.AllowDownload) ? x.DownloadLink
                             : x.Link).ToList()));
                     }
                     catch (Exception ex)
                     {
                         // This uses the same suppression rule as the single-link copy above.
                         if (registrySettingsReader.ReadBooleanValue(SUPPRESS_SECURE_LINK_COPY_ERROR_SETTING, false))
                         {
                             exceptionLogger.Log(ex);
                         }
                         else
                         {
                             SetLoadingState(false);
                             throw;
                         }
                     }
                     SetLoadingState(false);
                 }, exceptionLogger)
                .DisposeWith(this);

            CheckCommand = ReactiveCommand.Create();
            CheckCommand.SubscribeUISafe(i =>
            {
                // The command parameter is a SecuredLinkOptions flag. It is OR-ed into the backing
                // field without a change notification, and UncheckCommand clears the same bit.
                selectedSecuredLinkOptions |= (SecuredLinkOptions)i;
            }, exceptionLogger).DisposeWith(this);

            UncheckCommand = ReactiveCommand.Create();
            UncheckCommand.SubscribeUISafe(i =>
            {
                selectedSecuredLinkOptions &= ~(SecuredLinkOptions)i;
            }, exceptionLogger).DisposeWith(this);

            AttachLinkCommand = ReactiveCommand.Create(this.WhenAnyValue(
                viewModel => viewModel.AttachEnabled));
            AttachLinkCommand
                .Do(a => SetLoadingState(true))
                .Select(a => Observable.StartAsync(() => Task.Run(async () =>
                {
                    // Any failure, whether getting the links or creating the email, becomes false.
                    // The user then sees one generic message and the dialog stays open.
                    try
                    {
                        GetSecuredLinks();

                        if (CreateEmail)
                        {
                            await CreateEmailWithLinks();
                        }

                        return true;
                    }
                    catch (Exception ex)
                    {
                        exceptionLogger.Log(ex);
                        return false;
                    }
                })))
                .Switch()
                .SubscribeUISafe(successful =>
                {
                    // The overlay is cleared before finishAction, so it is already gone when the
                    // dialog is closed.
                    SetLoadingState(false);
                    if (successful)
                    {
                        finishAction(true);
                        return;
                    }

                    dialogFactory.ShowMessageBox(Resources.FailedToCreateSecuredLinksEmail, Resources.ErrorCaption,
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }, exceptionLogger)
                .DisposeWith(this);

            // Each box compares its new value with the other box's value. A change in either field
            // therefore re-evaluates the match.
            CheckPasswordBox.ObservableForProperty(vm => vm.EnteredPassword)
                .Subscribe(password => CheckForError(InitialPasswordBox, password.Value))
                .DisposeWith(this);
            InitialPasswordBox.ObservableForProperty(vm => vm.EnteredPassword)
                .Subscribe(password => CheckForError(CheckPasswordBox, password.Value))
                .DisposeWith(this);

            // A change in the date's validity alone can enable or disable attaching.
            ExpirationDatePickerViewModel.ObservableForProperty(viewModel => viewModel.HasError)
                .SubscribeUISafe(a => TryToEnableAttachButton(), exceptionLogger);

            Add = ReactiveCommand.Create();
            Add.SubscribeUISafe(a =>
            {
                OpenDialogViewModel openDialogViewModel = injectionContainer.Resolve<OpenDialogViewModel>();
                openDialogViewModel.Initialize(null, Resources.AddFileLabel, string.Empty, true, false, true, false,
                    false, false, false, false, false, false, true);
                if (dialogFactory.ShowDialog<OpenDialogWindow>(openDialogViewModel, false) == true)
                {
                    // Redirect means the user chose to leave for the web location. Nothing is
                    // added in that case.
                    if (openDialogViewModel.Model.Result == DialogResult.Redirect)
                    {
                        WebNavigationHelper.GotoNdLocation(echoingServiceAdapter, processesHelper, exceptionLogger,
                            Client.Common.Properties.Resources.HomeUrl);
                    }
                    else
                    {
                        if (openDialogViewModel.Model.SelectedItems != null &&
                            openDialogViewModel.Model.SelectedItems.Any())
                        {
                            // One cabinet id, taken from the currently populated directory, is
                            // assigned to every selected item.
                            string cabinetId = openDialogViewModel.BrowserViewModel.NavigationTreeViewModel.PopulatedDirectory
                                .GetParentCabinet()?.Id;
                            var links = openDialogViewModel.Model.SelectedItems.Select(info => new DocumentLinkInfo
                            {
                                Identifier = info.StorageItem.Identifier,
                                Id = info.StorageItem.Id,
                                Name = info.Name,
                                Extension = info.Extension,
                                Version = info.VersionNumber,
                                VersionLabel = info.VersionLabel,
                                IsSecuredLink = true,
                                DocumentCabinetId = cabinetId,
                                SecuredLinkInfo =
                                {
                                    IsRevoked = info.DeliveryRevoked
                                }
                            }).ToList();
                            SetLoadingState(true);
                            Observable.StartAsync(() => Task.Run(() => UpdateSecuredLinkSettings(links))).SubscribeUISafe(__ =>
                            {
                                AddLinks(links);
                                SetLoadingState(false);
                            }, exceptionLogger).DisposeWith(this);
                        }
                    }
                }
            }, exceptionLogger).DisposeWith(this);

            Remove = ReactiveCommand.Create();
            Remove.Select(item => item as DocumentLinkInfo).SubscribeUISafe(x =>
            {
                SecuredLinks.Remove(x);
                // This keeps the user's chosen expiration date, re-clamping it only if the
                // remaining links allow a shorter maximum.
                UpdateRestrictions(false);
            }, exceptionLogger).DisposeWith(this);

            CancelCommand = ReactiveCommand.Create();
            CancelCommand.SubscribeUISafe(a =>
            {
                finishAction(false);
            }, exceptionLogger).DisposeWith(this);
        }

        public async Task CreateEmailWithLinks()
        {
            await emailsCreator.CreateEmailWithDocumentsLinks(SecuredLinks.ToList(),
                echoingServiceAdapter.GetHostName(), echoingServiceAdapter.GetCurrentUserName(),
                null, null, null, IsDownloadAllowedChecked, ExpirationDatePickerViewModel.Date).ConfigureAwait(false);
        }

        private void SecuredLinks_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                UpdateRestrictions(false);
            }
        }

        /// <summary>
        /// Fills SecuredLinkInfo for each link in place. Any link whose cabinet or cabinet settings
        /// cannot be read gets a Reason, which AddLinks keeps instead of overwriting.
        /// </summary>
        private void UpdateSecuredLinkSettings(List<DocumentLinkInfo> links)
        {
            string previousCabinetId = null;
            NdCabinetSettings cabinetSecureLinkSettings = null;
            foreach (DocumentLinkInfo link in links)
            {
                if (string.IsNullOrEmpty(link.DocumentCabinetId))
                {
                    link.DocumentCabinetId = ndFileExplorerAdapter.GetItemCabinet(new StorageItemInfo
                    {
                        Id = link.Id,
                        Identifier = link.Identifier,
                        ItemType = StorageItemType.Document
                    })?.Result?.Id;
                }

                if (string.IsNullOrEmpty(link.DocumentCabinetId))
                {
                    link.SecuredLinkInfo.CabinetSecuredLinkEnabled = false;
                    link.SecuredLinkInfo.Reason = Resources.FailedToReadSecuredLinkSettings;
                    continue;
                }

                // Settings are cached only across consecutive links of the same cabinet. The order
                // A, B, A fetches three times.
                if (cabinetSecureLinkSettings == null || !link.DocumentCabinetId.Equals(previousCabinetId))
                {
                    cabinetSecureLinkSettings = echoingServiceAdapter.GetCabinetSettings(link.DocumentCabinetId)
                        .Result;

                    // previousCabinetId is not advanced on failure and the cache is now null, so
                    // the next link fetches again.
                    if (cabinetSecureLinkSettings == null)
                    {
                        link.SecuredLinkInfo.CabinetSecuredLinkEnabled = false;
                        link.SecuredLinkInfo.Reason = Resources.FailedToReadSecuredLinkSettings;
                        continue;
                    }

                    previousCabinetId = link.DocumentCabinetId;
                }

                var dlpRuleCheckResult =
                    dlpRuleChecker.CheckRule(new EnvelopeIdDescription
                        {
                            StringRepresentation = link.Id,
                            VersionNumber = link.Version
                        },
                        Rest.Contracts.Enums.V2.DlpRules.DeliverSecureLink);
                // A missing check result leaves this null, and only an explicit false marks the
                // link as DLP-prohibited.
                bool? dlpRuleCheckPassed = dlpRuleCheckResult?.Result?.HasPassed;

                // Revocation is only looked up when it is not known yet; links from the open
                // dialog arrive with it set. A null Version is queried as 0.
                if (link.SecuredLinkInfo.IsRevoked == null)
                {
                    link.SecuredLinkInfo.IsRevoked = ndFileExplorerAdapter.GetVersionInfo(link.Id, link.Version.GetValueOrDefault(), false).Result?.IsRevoked;
                }

                // Links are allowed only when the cabinet enables them and does not forbid
                // copying.
                link.SecuredLinkInfo.CabinetSecuredLinkEnabled = cabinetSecureLinkSettings.SecuredLinkSettings.Enabled && !cabinetSecureLinkSettings.SecuredLinkSettings.DoNotAllowCopying;
                link.SecuredLinkInfo.DlpSecuredLinkProhibited = dlpRuleCheckPassed.HasValue && !dlpRuleCheckPassed.Value;
                link.SecuredLinkInfo.PasswordRequired = cabinetSecureLinkSettings.SecuredLinkSettings.PasswordRequired;
                link.SecuredLinkInfo.IsDownloadAllowedByDefault =
                    cabinetSecureLinkSettings.SecuredLinkSettings.DownloadEnabledByDefault;
                link.SecuredLinkInfo.MaximumExpirationDate = cabinetSecureLinkSettings.SecuredLinkSettings
                    .MaximumExpirationDateInDays;
            }
        }

        private void AddLinks(List<DocumentLinkInfo> links)
        {
            SecuredLinks.AddRange(links);

            // This scans the whole collection, not just the links being added, so earlier links
            // whose state changed are moved too.
            var prohibited = SecuredLinks.Where(item =>
                !item.SecuredLinkInfo.CabinetSecuredLinkEnabled ||
                item.SecuredLinkInfo.DlpSecuredLinkProhibited ||
                item.SecuredLinkInfo.IsRevoked.GetValueOrDefault())
                .ToList();
            if (prohibited.Any())
            {
                ProhibitedDocuments.AddRange(prohibited);
                SecuredLinks.RemoveRange(prohibited);

                foreach (DocumentLinkInfo link in ProhibitedDocuments)
                {
                    // Reasons set by UpdateSecuredLinkSettings are kept. Otherwise the first
                    // matching cause wins: cabinet, then DLP, then revoked.
                    if (string.IsNullOrEmpty(link.SecuredLinkInfo.Reason))
                    {
                        link.SecuredLinkInfo.Reason = !link.SecuredLinkInfo.CabinetSecuredLinkEnabled
                            ? Resources.CabinetSettingsProhibinted
                            : link.SecuredLinkInfo.DlpSecuredLinkProhibited
                                ? Resources.DlpRulesProhibited
                                : link.SecuredLinkInfo.IsRevoked.GetValueOrDefault()
                                    ? Resources.SecuredLinksRevoked
                                    : string.Empty;
                    }
                }

                // During a load the popup is deferred to SetLoadingState(false). Otherwise it
                // opens at once.
                if (IsLoadingOverlayVisible == false)
                {
                    ShowProhibitedLinksPopup = true;
                }
                else
                {
                    showProhibitedLinksPopupWhenLoaded = true;
                }
            }

            UpdateRestrictions();
        }

        /// <summary>
        /// updateSelectedDate false keeps the user's date and only narrows it to the new range.
        /// </summary>
        private void UpdateRestrictions(bool updateSelectedDate = true)
        {
            // One link that requires a password makes the password required for all of them.
            IsPasswordRequired = SecuredLinks.Any(item => item.SecuredLinkInfo.PasswordRequired);
            InitialPasswordBox.PasswordHintText = IsPasswordRequired
                ? Resources.PasswordRequired
                : Resources.PasswordOptional;

            // The earliest allowed expiration is tomorrow, and the default is one month ahead.
            ExpirationDatePickerViewModel.DateTimeStart = DateTime.Today.AddDays(1);
            if (updateSelectedDate)
            {
                ExpirationDatePickerViewModel.Date = DateTime.Today.AddMonths(1);
            }

            // Max over int? skips nulls. It is null when the list is empty or no link has a limit,
            // which leaves the range open. With limits 10 and 30 the end is today plus 30 days.
            int? sendLinkMaxExpirationDate = SecuredLinks.Max(info => info.SecuredLinkInfo.MaximumExpirationDate);
            if (sendLinkMaxExpirationDate != null)
            {
                ExpirationDatePickerViewModel.DateTimeEnd = DateTime.Today.AddDays(sendLinkMaxExpirationDate.Value);
                // Example: a 14-day limit clamps a one-month default down to today plus 14.
                if (ExpirationDatePickerViewModel.Date > ExpirationDatePickerViewModel.DateTimeEnd)
                {
                    ExpirationDatePickerViewModel.Date = ExpirationDatePickerViewModel.DateTimeEnd;
                }
            }
            else
            {
                ExpirationDatePickerViewModel.DateTimeEnd = DateTime.MaxValue;
            }

            TryToEnableAttachButton();
        }

        private void TryToEnableAttachButton()
        {
            // Skipped while loading. SetLoadingState(false) calls this again afterwards.
            if (IsLoadingOverlayVisible)
            {
                return;
            }

            // Do not allow to send 0 files
            if (!SecuredLinks.Any())
            {
                AttachEnabled = false;
                AttachDisabledToolTip = Resources.NoDocumentsSelected;
                return;
            }

            if (IsPasswordRequired)
            {
                if (IsPasswordMatches)
                {
                    // An empty box blocks attaching only when the password is required. An
                    // optional password may be left blank, but both boxes must still match.
                    AttachEnabled = initialPasswordBoxViewModel.EnteredPassword != string.Empty &&
                                    checkPasswordBoxViewModel.EnteredPassword != string.Empty;
                    if (!AttachEnabled)
                    {
                        AttachDisabledToolTip = Resources.PasswordIsRequired;
                    }
                }
                else
                {
                    AttachEnabled = false;
                    AttachDisabledToolTip = Resources.PasswordDoesNotMatch;
                }
            }
            else if (!IsPasswordMatches)
            {
                AttachEnabled = false;
                AttachDisabledToolTip = Resources.PasswordDoesNotMatch;
            }
            else
            {
                AttachEnabled = true;
            }

            if (AttachEnabled)
            {
                // Check expiration date
                AttachEnabled = !expirationDatePickerViewModel.HasError;
                AttachDisabledToolTip = Resources.InvalidExpirationDate;
            }
        }

        private void GetSecuredLinks()
        {
            // Nothing is requested while the passwords differ, and the links keep whatever values
            // they had.
            if (IsPasswordMatches)
            {
                foreach (DocumentLinkInfo link in SecuredLinks)
                {
                    OperationResult<SecuredLinkModel> securedLink = ndFileExplorerAdapter.GetSecuredLink(link.Identifier,
                        initialPasswordBoxViewModel.EnteredPassword,
                        expirationDatePickerViewModel.Date,
                        SelectedSecuredLinkOptions.HasFlag(SecuredLinkOptions.AllowDownload),
                        SelectedSecuredLinkOptions.HasFlag(SecuredLinkOptions.ForceDocumentLink)
                            ? 0
                            : link.Version,
                        false,
                        SelectedSecuredLinkOptions.HasFlag(SecuredLinkOptions.CreateWatermark));
                    // The first failure throws and ends the loop. Links handled before it keep
                    // their newly assigned values.
                    if (securedLink.Status == Rest.Contracts.Enums.OperationStatus.Success)
                    {
                        link.Link = securedLink.Result.View;
                        link.DownloadLink = securedLink.Result.Download;
                        link.ForceDocumentLink = SelectedSecuredLinkOptions.HasFlag(SecuredLinkOptions.ForceDocumentLink);
                    }
                    else
                    {
                        throw new InvalidOperationException(securedLink.StatusMessage);
                    }
                }
            }
        }

        private void CheckForError(PasswordBoxViewModel model, string password)
        {
            // Both boxes share one error state, so they are flagged or cleared together.
            if (!model.EnteredPassword.Equals(password))
            {
                initialPasswordBoxViewModel.SetError();
                checkPasswordBoxViewModel.SetError();
                IsPasswordMatches = false;
            }
            else
            {
                initialPasswordBoxViewModel.ClearError();
                checkPasswordBoxViewModel.ClearError();
                IsPasswordMatches = true;
            }

            TryToEnableAttachButton();
        }


        public bool IsPasswordMatches
        {
            get => isPasswordMatches;
            set => this.RaiseAndSetIfChanged(ref isPasswordMatches, value);
        }

        public bool IsPasswordRequired
        {
            get => isPasswordRequired;
            set => this.RaiseAndSetIfChanged(ref isPasswordRequired, value);
        }

        public SecuredLinkOptions SelectedSecuredLinkOptions
        {
            get => selectedSecuredLinkOptions;
            set => this.RaiseAndSetIfChanged(ref selectedSecuredLinkOptions, value);
        }

        public Tools.ObservableRangeCollection<DocumentLinkInfo> SecuredLinks
        {
            get => securedLinks;
            set => securedLinks = value;
        }

        public Tools.ObservableRangeCollection<DocumentLinkInfo> ProhibitedDocuments
        {
            get => prohibitedDocuments;
            set => prohibitedDocuments = value;
        }

        public bool IsDownloadAllowedChecked
        {
            get => isDownloadAllowedChecked;
            set => this.RaiseAndSetIfChanged(ref isDownloadAllowedChecked, value);
        }

        public bool IsAlwaysOfficialChecked
        {
            get => isAlwaysOfficial;
            set => this.RaiseAndSetIfChanged(ref isAlwaysOfficial, value);
        }

        public bool IsNotifyWhenAccessedChecked
        {
            get => isNotifyWhenAccessedChecked;
            set => this.RaiseAndSetIfChanged(ref isNotifyWhenAccessedChecked, value);
        }

        public PasswordBoxViewModel InitialPasswordBox => initialPasswordBoxViewModel;

        public PasswordBoxViewModel CheckPasswordBox => checkPasswordBoxViewModel;

        public DatePickerViewModel ExpirationDatePickerViewModel => expirationDatePickerViewModel;

        /// <summary>
        /// This is computed from the backing field and raises no change notification of its own.
        /// </summary>
        public bool SendCopyToMe => selectedSecuredLinkOptions.HasFlag(SecuredLinkOptions.SendCopyToMe);

        public IReactiveCommand<object> AttachLinkCommand { get; set; }
        public IReactiveCommand<object> CopyLinksCommand { get; set; }
        public IReactiveCommand<object> CheckCommand { get; set; }
        public IReactiveCommand<object> UncheckCommand { get; set; }
        public IReactiveCommand<object> Add { get; set; }
        public IReactiveCommand<object> Remove { get; set; }
        public IReactiveCommand<object> CopyLinkCommand { get; set; }
        public IReactiveCommand<object> CancelCommand { get; set; }

        public bool AttachEnabled
        {
            get => attachEnabled;
            set => this.RaiseAndSetIfChanged(ref attachEnabled, value);
        }

        public bool ShowProhibitedLinksPopup
        {
            get => showPopup;
            set => this.RaiseAndSetIfChanged(ref showPopup, value);
        }

        public string AttachDisabledToolTip
        {
            get => attachDisabledToolTip;
            set => this.RaiseAndSetIfChanged(ref attachDisabledToolTip, value);
        }

        public bool IsLoadingOverlayVisible
        {
            get => isLoadingOverlayVisible;
            set => this.RaiseAndSetIfChanged(ref isLoadingOverlayVisible, value);
        }
    }
}
