/*
 * Backs a dialog that shows one document version and lets the user edit its description, make it
 * the official version, or promote or demote its label. Initialize loads document data on the
 * async scheduler, builds a VersionInformationModel from it, and hands that model to SetDialogInfo
 * on the UI thread. Each command runs its adapter call through Observable.Start and sets
 * IsDialogBusy while the call is in flight. Failures become error flags or messages rather than
 * exceptions. When IsDialogBusy returns to false, the dialog closes if a save or a blocked close
 * asked for it and no error is shown. Window size and position settings are read in the
 * constructor and written back on unload.
 */
using ZentaNor.Authorization.PKCE.Contracts;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.IoC;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ReactiveUI;
using SimpleInjector;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Input;
using ExceptionLogger = ZentaNor.Client.Common.Contracts.Interfaces.IExceptionLogger;
using Version = ZentaNor.Rest.Contracts.Models.V2.Version;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class VersionInformationDialogViewModel : VersionDetailsInfoViewModelBase
    {
        private readonly IScheduler asyncSchedulerInstance;
        private readonly IKeyboardHelper keyboardHelper;
        private bool isDialogBusy = false;
        /// <summary>
        /// Set when a description save starts or when a close is refused while busy; nothing here
        /// sets it back to false, so once set, any later return to not-busy with no error showing
        /// closes the dialog.
        /// </summary>
        private bool autoCloseAfterExecution = false;
        private bool versionInformationLoadedWithErrors = false;
        /// <summary>
        /// Created once by RegisterUserErrorHandler and disposed when the view unloads.
        /// </summary>
        private IDisposable userErrorHandler;
        private bool setFocusToDescriptionTxtBox;
        protected readonly ExceptionLogger ExceptionLogger;
        protected readonly IDlpRuleChecker DlpRuleChecker;
        protected INdFileExplorerAdapter NdFileExplorerAdapter;

        public VersionInformationDialogViewModel(ExceptionLogger exceptionLogger, IMessageProvider messageProvider, INdFileExplorerAdapter ndFileExplorerAdapter, IScheduler asyncSchedulerInstance, IKeyboardHelper keyboardHelper, ICabinetManagementAdapter cabinetManagementAdapter, IEchoingServiceAdapter echoingServiceAdapter, IDlpRuleChecker dlpRuleChecker)
            : base(messageProvider, cabinetManagementAdapter, echoingServiceAdapter)
        {
            NdFileExplorerAdapter = ndFileExplorerAdapter;
            ExceptionLogger = exceptionLogger;
            this.asyncSchedulerInstance = asyncSchedulerInstance;
            this.keyboardHelper = keyboardHelper;
            DlpRuleChecker = dlpRuleChecker;

            // Any edit to the description hides the error left by an earlier failed save.
            this.WhenAnyValue(vm => vm.Description).SubscribeSafe(_ => { ShowDescriptionError = false; }, exceptionLogger);

            ViewUnloaded = ReactiveCommand.Create();
            ViewUnloaded.SubscribeSafe(_ =>
            {
                userErrorHandler?.Dispose();
                // Settings are keyed by the runtime type name, so a derived dialog stores its own
                // settings apart from this one.
                NdFileExplorerAdapter.SaveDialogViewProperties(this.GetType().Name, DialogVisualParameters);
            }, exceptionLogger);

            SaveDescription = ReactiveCommand.Create();
            // Trimming comes first so that whitespace alone is not a change: with a saved "Draft"
            // and typed " Draft ", the trimmed value equals the saved one and the dialog closes
            // without saving.
            SaveDescription
                .Do(_ => { Description = Description?.Trim(); })
                .Select(_ => Description != VersionInfo.NullCheck(versionInfo => versionInfo.Description) && !IsDialogBusy)
                .Do(descriptionChanged =>
                {
                    // Reached when the text is unchanged or another operation is running, because
                    // the busy state also makes the result false; either way the dialog closes
                    // with true and nothing is saved.
                    if (!descriptionChanged)
                    {
                        CloseDialogCommand.Execute(true);
                    }
                    else
                    {
                        RegisterUserErrorHandler();
                    }
                })
                .Where(descriptionChanged => descriptionChanged)
                .Select(_ => VersionDescriptionValidator.Validate(Description))
                .Do(isValid =>
                {
                    // An invalid description shows a message and stops the pipeline, so the dialog
                    // stays open for correction.
                    if (!isValid)
                    {
                        messageProvider.ShowError(Resources.InvalidVersionDescription);
                    }
                })
                .Where(isValid => isValid)
                .Do(_ =>
                {
                    // Asks the IsDialogBusy watcher below to close the dialog once this save ends
                    // without an error.
                    autoCloseAfterExecution = true;
                    IsDialogBusy = true;
                    ShowDescriptionError = false;
                })
                .Select(_ => DoSaveDescription())
                .Switch()
                .SubscribeUISafe(resultWasSuccessful =>
                {
                    if (!resultWasSuccessful)
                    {
                        ShowDescriptionError = true;
                    }
                    else
                    {
                        // The cached model takes the saved text, so the next change check and
                        // CancelChangeDescription compare against what the server now holds.
                        VersionInfo.Description = Description;
                    }

                    this.keyboardHelper.ClearFocus();
                    // Busy is cleared last, after ShowDescriptionError is set, because the
                    // IsDialogBusy watcher reads that flag when it decides whether to close.
                    IsDialogBusy = false;
                }, exceptionLogger);

            CancelChangeDescription = ReactiveCommand.Create();
            CancelChangeDescription.SubscribeSafe(_ =>
            {
                // Restores the last loaded or saved description and discards the edit.
                Description = VersionInfo.Description;
                Keyboard.ClearFocus();
            }, exceptionLogger);

            IsWindowClosing = ReactiveCommand.Create();
            // The immediate scheduler runs OnViewClosing synchronously, so Cancel is set on the
            // event args while the closing event is still being handled.
            IsWindowClosing = ReactiveCommand.Create(scheduler: ImmediateScheduler.Instance).OnExecuteCompleted(cancelEventArgs =>
                                                                                                     {
                                                                                                         OnViewClosing((CancelEventArgs) cancelEventArgs);
                                                                                                     });
            this.WhenAnyValue(vm => vm.IsDialogBusy).Where(isBusy => !isBusy)
                .SubscribeUISafe(_ =>
                {
                    // The dialog closes only if a save or a refused close requested it and neither
                    // error flag is showing.
                    if (autoCloseAfterExecution && !ShowDescriptionError && !ShowInstantOperationsError)
                    {
                        CloseDialogCommand.Execute(true);
                    }
                }, exceptionLogger);
            InitializeVisualparameters();
        }

        /// <summary>
        /// Registers at most one handler; that handler answers every UserError with
        /// CancelOperation, so errors raised during these operations are cancelled instead of
        /// prompting the user.
        /// </summary>
        private void RegisterUserErrorHandler()
        {
            if (userErrorHandler == null)
            {
                userErrorHandler = UserError.RegisterHandler(_ => Observable.Return(RecoveryOptionResult.CancelOperation));
            }
        }

        /// <summary>
        /// Starts the load and assigns MakeVersionOfficial and PromoteDemoteCommand, so it must be
        /// called before those commands are used; a null versionNumber selects the document's
        /// current version.
        /// </summary>
        public virtual void Initialize(string documentId, int? versionNumber, DecoratorArea? decoratorArea = null)
        {
            RegisterUserErrorHandler();
            // Busy is set on the worker thread before loading; the result tuple is then passed to
            // SetDialogInfo on the UI thread.
            Observable
                .Start(() =>
                {
                    IsDialogBusy = true;
                    return LoadInitializationInformation(documentId, versionNumber);
                }, asyncSchedulerInstance)
                .SubscribeUISafe(result => { SetDialogInfo(result.Item1, result.Item2); }, ExceptionLogger);

            MakeVersionOfficial = ReactiveCommand.Create();
            // When CanSetOfficialVersion returns false, the command does nothing.
            MakeVersionOfficial.Select(_ => CanSetOfficialVersion())
                .Where(canSetOfficialVersion => canSetOfficialVersion)
                .Do(_ =>
                {
                    IsDialogBusy = true;
                    ShowInstantOperationsError = false;

                    RegisterUserErrorHandler();
                })
                .Select(_ => SetOfficialVersion())
                .Switch()
                .SubscribeSafe(resultWasSuccessful =>
                {
                    IsDialogBusy = false;
                    if (!resultWasSuccessful)
                    {
                        ShowInstantOperationsError = true;
                    }
                    else
                    {
                        // Callers can read this flag after the dialog closes; calling Initialize
                        // again reloads the version data so the dialog shows the new official
                        // state.
                        WasOfficialVersionChanged = true;
                        Initialize(documentId, versionNumber, decoratorArea);
                    }
                }, ExceptionLogger);

            PromoteDemoteCommand = ReactiveCommand.Create();
            // Locks the dialog and clears any earlier instant-operation error before the label
            // change starts.
            PromoteDemoteCommand.Do(_ =>
                                    {
                                        IsDialogBusy = true;
                                        ShowInstantOperationsError = false;

                                        RegisterUserErrorHandler();
                                    })
                                .Select(_ => ChangeVersionLabel())
                                .Switch()
                                .SubscribeSafe(result =>
                                {
                                    IsDialogBusy = false;
                                    if (result.IsSuccessful)
                                    {
                                        // On success the flag records the label change and
                                        // Initialize reloads the dialog with the new label.
                                        WasVersionLabelChanged = true;
                                        Initialize(documentId, versionNumber, decoratorArea);
                                        return;
                                    }

                                    // Only results with status Error show their message; any other
                                    // unsuccessful result only raises the error flag.
                                    if (result.Status == OperationStatus.Error)
                                    {
                                        cbp.ShowError(result.StatusMessage);
                                    }

                                    ShowInstantOperationsError = true;
                                }, ExceptionLogger);
        }

        /// <summary>
        /// LatestVersionIsSubversion decides the direction: true promotes the version, false
        /// demotes it; an exception is logged and becomes an Error result that carries the
        /// exception message.
        /// </summary>
        private IObservable<OperationResult<DocumentInfo>> ChangeVersionLabel()
        {
            return Observable.Start(() =>
            {
                try
                {
                    return LatestVersionIsSubversion
                        ? NdFileExplorerAdapter.Promote(DocumentInfo.Id, VersionInfo.Number)
                        : NdFileExplorerAdapter.Demote(DocumentInfo.Id, VersionInfo.Number);
                }
                catch (Exception e)
                {
                    ExceptionLogger.Log(e);
                    return new OperationResult<DocumentInfo>
                    {
                        Status = OperationStatus.Error,
                        StatusMessage = e.Message
                    };
                }
            }, asyncSchedulerInstance);
        }

        /// <summary>
        /// Holds the resolved version number, filled in during loading even when Initialize
        /// received null.
        /// </summary>
        public int VersionNumber { get; private set; }

        private void InitializeVisualparameters()
        {
            // Falls back to the info-dialog defaults when no settings were saved for this type.
            DialogVisualParameters = NdFileExplorerAdapter.LoadDialogViewProperties(this.GetType().Name) ?? DialogVisualParameters.InfoDialogDefault;
        }

        public bool IsDialogBusy
        {
            get => isDialogBusy;
            set { this.RaiseAndSetIfChanged(ref isDialogBusy, value); }
        }

        public bool VersionInformationLoadedWithErrors
        {
            get => versionInformationLoadedWithErrors;
            set { this.RaiseAndSetIfChanged(ref versionInformationLoadedWithErrors, value); }
        }

        public bool SetFocusToDescriptionTxtBox
        {
            get => setFocusToDescriptionTxtBox;
            set { this.RaiseAndSetIfChanged(ref setFocusToDescriptionTxtBox, value); }
        }

        /// <summary>
        /// Static, so every instance of the dialog reads and writes the same settings.
        /// </summary>
        public static DialogVisualParameters DialogVisualParameters { get; set; }

        [SuppressMessage("ReSharper", "AccessToModifiedClosure")]
        private IObservable<bool> DoSaveDescription()
        {
            return Observable.Start(() =>
            {
                try
                {
                    return NdFileExplorerAdapter.UpdateVersionInfo(DocumentInfo.Id, VersionInfo.Number, Description).IsSuccessful;
                }
                catch (Exception)
                {
                    return false;
                }
            }, asyncSchedulerInstance);
        }

        public bool WasOfficialVersionChanged { get; private set; }

        public bool WasVersionLabelChanged { get; private set; }

        private IObservable<bool> SetOfficialVersion()
        {
            // Runs on the async scheduler; an exception is logged and reported as false, like an
            // unsuccessful result.
            return Observable.Start(() =>
            {
                try
                {
                    return NdFileExplorerAdapter.SetOfficialVersion(DocumentInfo.Id, VersionInfo.Number).IsSuccessful;
                }
                catch (Exception e)
                {
                    ExceptionLogger.Log(e);
                    return false;
                }
            }, asyncSchedulerInstance);
        }

        public IReactiveCommand<object> IsWindowClosing { get; private set; }

        /// <summary>
        /// Never throws: it returns either a model or the exception that stopped loading. It also
        /// sets DocumentInfo and VersionNumber as it goes.
        /// </summary>
        private Tuple<VersionInformationModel, Exception> LoadInitializationInformation(string documentId, int? versionNumber)
        {
            try
            {
                var loadingResult = LoadDocumentInformation(documentId, versionNumber);
                if (loadingResult.Item2 != null)
                {
                    return Tuple.Create((VersionInformationModel)null, loadingResult.Item2);
                }
                DocumentInfo = loadingResult.Item1;
                // Null falls back to the document's current version, for example 5, and that value
                // is both stored and used for the lookup below.
                versionNumber = versionNumber ?? DocumentInfo.Version;
                VersionNumber = versionNumber.Value;
                // First throws when no version has that number; the catch below turns the failure
                // into an error tuple.
                var versionInfo = DocumentInfo.Versions.Versions.First(version => version.Number == versionNumber);
                // A Source of 0 leaves CreatedFromName and CreatedFromLabel null; otherwise they
                // come from the version with that number, so version 3 with Source 2 shows the
                // name and label of version 2, or null if version 2 is absent.
                return Tuple.Create(new VersionInformationModel
                {
                    Created = versionInfo.Created,
                    CreatedBy = versionInfo.CreatedBy,
                    Description = versionInfo.Description,
                    Extension = versionInfo.Ext,
                    IsLocked = versionInfo.Locked,
                    IsOfficial = versionInfo.Official,
                    IsRevoked = versionInfo.DeliveryRevoked,
                    Modified = versionInfo.Modified,
                    ModifiedBy = versionInfo.ModifiedBy,
                    Number = versionInfo.Number,
                    VersionName = versionInfo.Name,
                    VersionLabel = versionInfo.Label,
                    FlexStoreId = versionInfo.FlexStoreId,
                    WopiSrc = versionInfo.Wopi,
                    CreatedFrom = versionInfo.Source,
                    CreatedFromName = versionInfo.Source == 0 ? null : DocumentInfo.Versions.Versions.FirstOrDefault(version => version.Number == versionInfo.Source)?.Name,
                    CreatedFromLabel = versionInfo.Source == 0 ? null : DocumentInfo.Versions.Versions.FirstOrDefault(version => version.Number == versionInfo.Source)?.Label,
                    IsLatest = versionInfo.IsLatest,
                    IsMipEnabled = DlpRuleChecker.IsMipEnabled(DocumentInfo.RepositoryId),
                    DlpClassification = DlpHelper.GetDlpEntryDisplayString(DocumentInfo.DlpClassificationInfoes),
                    DlpPolicies = DlpHelper.GetDlpEntriesDisplayStrings(DocumentInfo.DlpPolicyInfoes),
                    MipPolicyName = String.IsNullOrEmpty(versionInfo.MipPolicyName) ? Resources.NoneText : versionInfo.MipPolicyName
                }, (Exception)null);
            }
            catch (Exception e)
            {
                // Any failure during mapping, including the lookups above, reaches the caller as
                // the exception half of the tuple.
                return Tuple.Create((VersionInformationModel)null, e);
            }
        }

        /// <summary>
        /// Virtual so derived dialogs can load document data another way; a response with no result
        /// becomes an exception that carries the status message.
        /// </summary>
        protected virtual Tuple<DocumentInfo, Exception> LoadDocumentInformation(string documentId, int? versionNumber)
        {
            try
            {
                var result = NdFileExplorerAdapter.GetDocumentInfo(documentId, null, OptionalAttributesHolder.VersionInformationDialogViewModelLoadDocumentInformation);
                return result.HasResult ? Tuple.Create(result.Result, (Exception) null) : Tuple.Create((DocumentInfo)null, new Exception(result.StatusMessage));
            }
            catch (Exception e)
            {
                return Tuple.Create((DocumentInfo)null, e);
            }
        }

        /// <summary>
        /// Busy is cleared first so the dialog unlocks on success and on failure alike; on failure
        /// the previous VersionInfo stays in place.
        /// </summary>
        protected virtual void SetDialogInfo(VersionInformationModel versionInformation, Exception exception)
        {
            IsDialogBusy = false;
            if (exception != null)
            {
                VersionInformationLoadedWithErrors = true;
            }
            else
            {
                VersionInfo = versionInformation;
                // The edit box starts with the stored text, so the SaveDescription comparison sees
                // no change until the user types.
                Description = VersionInfo.Description;

                // Hold and lock both count as false when DocumentInfo is null.
                UpdateReadOnlyState(DocumentInfo.NullCheck(i => i.IsOnHold), DocumentInfo?.IsLocked ?? false);
            }
        }
        
        public IReactiveCommand<object> ViewUnloaded { get; private set; }

        /// <summary>
        /// Refuses to close while an operation runs and asks for the close to happen once the
        /// operation finishes with no error showing.
        /// </summary>
        private void OnViewClosing(CancelEventArgs args)
        {
            if (IsDialogBusy)
            {
                autoCloseAfterExecution = true;
                args.Cancel = true;
            }
        }
    }
}
