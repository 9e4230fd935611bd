/*
 * Runs the save dialog for a document's profile. Initialize must be called first: it stores the
 * document id, loads the templates, builds a grouped attribute list and disables workspace
 * attributes when the offline DLP rule check fails. AcceptCommand clears the previous error,
 * validates, marks the dialog busy and saves the attributes in the background through
 * echoingServiceAdapter. It then either shows the saving error or closes the dialog. Template
 * changes in ProfileTemplatesViewModel are copied into SelectedProfileTemplate. The dialog size is
 * loaded at construction and saved on unload, keyed by the runtime type name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure.ProfileAttribureGroups;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Extensions;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.Profiling
{
    /// <summary>
    /// Represents a view model for the warning dialog when saving document 
    /// with DlpRule attributes and required profile.
    /// </summary>
    public class DocumentProfileWarningDialogViewModel : BaseSelectProfileDialogViewModel
    {
        /// <summary>
        /// Set in Initialize; SaveDocumentProfile reads documentId, so AcceptCommand relies on
        /// Initialize having run.
        /// </summary>
        private string documentId;
        private string documentCabinetId;
        private string documentName;
        private string documentIdentifier;
        private string savingError;
        private bool showSavingError;
        private bool isDialogBusy;
        private readonly IEchoingServiceAdapter echoingServiceAdapter;
        private readonly IDlpRuleChecker dlpRuleChecker;
        private bool allowClosedAttributes;
        /// <summary>
        /// Shared fallback size, used when no stored dialog properties exist for this type.
        /// </summary>
        private static readonly DialogVisualParameters dialogDefaultVisualParameter = new DialogVisualParameters { Height = 400, Width = 380 };

        public DialogVisualParameters DialogVisualParameters { get; set; }

        public IReactiveCommand<object> ViewUnloaded { get; private set; }

        public ProfileTemplatesViewModel ProfileTemplatesViewModel { get; private set; }

        public string DocumentName
        {
            get { return documentName; }
            set { this.RaiseAndSetIfChanged(ref documentName, value); }
        }

        public string DocumentIdentifier
        {
            get { return documentIdentifier; }
            set { this.RaiseAndSetIfChanged(ref documentIdentifier, value); }
        }

        public bool ShowSavingError
        {
            get { return showSavingError; }
            set { this.RaiseAndSetIfChanged(ref showSavingError, value); }
        }

        public string SavingError
        {
            get { return savingError; }
            set { this.RaiseAndSetIfChanged(ref savingError, value); }
        }

        public bool IsDialogBusy
        {
            get
            {
                return isDialogBusy;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref isDialogBusy, value);
            }
        }

        public DocumentProfileWarningDialogViewModel(IExceptionLogger exceptionLogger,
                                                     ViewModelFactory viewModelFactory,
                                                     IMessageProvider messageProvider,
                                                     INdProfileAttributesGroupAdapter ndProfileAttributesGroupAdapter,
                                                     INdFileExplorerAdapter ndFileExplorerAdapter,
                                                     IEchoingServiceAdapter echoingServiceAdapter,
                                                     IDlpRuleChecker dlpRuleChecker,
                                                     IPromptIfEmptyHelper promptIfEmptyHelper,
                                                     ProfileTemplatesViewModel profileTemplatesViewModel)
            : base(exceptionLogger, viewModelFactory, messageProvider, ndProfileAttributesGroupAdapter, promptIfEmptyHelper)
        {
            this.echoingServiceAdapter = echoingServiceAdapter;
            this.dlpRuleChecker = dlpRuleChecker;
            this.ProfileTemplatesViewModel = profileTemplatesViewModel;
            // ObservableForProperty skips the current value, so only later template selections are
            // copied into SelectedProfileTemplate.
            this.ProfileTemplatesViewModel.ObservableForProperty(vm => vm.SelectedProfileTemplate)
                .SubscribeUISafe(template => SelectedProfileTemplate = template.Value, Logger)
                .DisposeWith(this);
            ProfileTemplatesViewModel.DisposeWith(this);
            AcceptCommand = ReactiveCommand.Create();
            // Invalid profiles are filtered out before IsDialogBusy is set, so no save starts.
            // Switch keeps only the latest save: if accept fires again before an earlier save
            // reports back, that earlier result is dropped and never reaches the handler.
            AcceptCommand
               .Do(_ => ShowSavingError = false)
               .Select(_ => ValidateProfile())
               .Where(isValid => isValid)
               .Do(_ => IsDialogBusy = true)
               .Select(_ => SaveDocumentProfile())
               .Switch()
               .SubscribeUISafe(
                   isSuccessful =>
                   {
                       // Busy is cleared on both outcomes; a save that throws still arrives here
                       // as false because SaveDocumentProfile catches it.
                       IsDialogBusy = false;

                       if (!isSuccessful)
                       {
                           ShowSavingError = true;
                       }
                       else
                       {
                           // Closes the dialog with true as its result, only after a successful
                           // save.
                           CloseDialogCommand.Execute(true);
                       }
                   },
                   exceptionLogger)
               .DisposeWith(this);

            ViewUnloaded = ReactiveCommand.Create();
            // The key is GetType().Name, the same key used for loading below, so a subclass stores
            // its size under its own name.
            ViewUnloaded.SubscribeSafe(
                _ => ndFileExplorerAdapter.SaveDialogViewProperties(GetType().Name, DialogVisualParameters),
                exceptionLogger)
                .DisposeWith(this);
            // Falls back to the static default when the adapter returns null.
            DialogVisualParameters = ndFileExplorerAdapter.LoadDialogViewProperties(GetType().Name) ?? dialogDefaultVisualParameter;
        }

        /// <summary>
        /// Observable.Start runs the call on a background scheduler and emits one bool. Exceptions
        /// are logged and turned into false, so the accept pipeline never receives an error and its
        /// subscription stays alive for later clicks.
        /// </summary>
        private IObservable<bool> SaveDocumentProfile()
        {
            return System.Reactive.Linq.Observable.Start(
                () =>
                {
                    try
                    {
                        // The full current attribute list is sent, with null as the third argument
                        // and the closed-attributes flag stored by Initialize.
                        var result = echoingServiceAdapter.SetDocumentInfo(
                            documentId,
                            ProfileAttributes.Select(i => i.Model).ToList(),
                            null,
                            allowClosedAttributes);

                        return result.IsSuccessful;
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(ex, true, false);
                        return false;
                    }
                });
        }

        /// <summary>
        /// Stores document identity and the closed-attributes flag for the later save, then builds
        /// the attribute list and applies the DLP and read-only restrictions to it.
        /// </summary>
        public void Initialize(
            DocumentInfo documentInfo,
            List<ProfileAttributeViewModel> profileAttributes,
            bool allowClosedAttributes)
        {
            this.documentId = documentInfo.Id;
            this.documentCabinetId = documentInfo.CabinetId;
            this.DocumentName = documentInfo.Name;
            this.DocumentIdentifier = documentInfo.Identifier;
            this.allowClosedAttributes = allowClosedAttributes;
            this.ProfileTemplatesViewModel.RecentProfileTemplate = echoingServiceAdapter.GetRecentProfileTemplate(documentCabinetId);
            this.ProfileTemplatesViewModel.InitializeProfileTemplates(documentCabinetId, null);

            // Group ids come from documentInfo.ProfileAttributes rather than the profileAttributes
            // argument; without configured groups the list is built ungrouped with null.
            CabinetGroups groups = this.NdProfileAttributesGroupAdapter.IsProfileGroupsConfigured()
                ? this.NdProfileAttributesGroupAdapter.GetGroups(documentInfo.CabinetId, documentInfo.ProfileAttributes.Select(i => i.Id).ToList())
                : null;
             
            ProfileAttributesReactiveList reactiveProfileAttributes = new ProfileAttributesReactiveList(profileAttributes, groups);
            // isNewDocument is false here, because this dialog works on an existing document.
            this.SetProfileAttributes(reactiveProfileAttributes, documentCabinetId, documentInfo.HasAdminPermision, false);

            var envelopeId = new EnvelopeIdDescription
            {
                StringRepresentation = documentInfo.Id,
                VersionNumber = documentInfo.Version
            };

            // A null checker result propagates as null, and null == false is false, so a missing
            // result is treated as passed and nothing is disabled.
            var result = dlpRuleChecker.CheckRulesOffline(envelopeId, DlpRules.PMAttributeWithDlpRuleAdd)
                ?.ToResult(null);
            if (result?.HasPassed == false)
            {
                var message = DlpHelper.GetViolationMessage(result);
                // ToList takes a snapshot before the attributes are disabled with the violation
                // message.
                foreach (var attribute in ProfileAttributes.Where(x => x.IsWorkspaceAttribute || x.IsWorkspaceOrganizedAttribute).ToList())
                {
                    attribute.DisableProfileAttribute(message);
                }
                // The attribute whose Id matches the LinkedId of the first workspace attribute is
                // disabled with the same message.
                var linkedId = ProfileAttributes?.FirstOrDefault(x => x.IsWorkspaceAttribute)?.Model.Definition.LinkedId;
                ProfileAttributes
                    ?.FirstOrDefault(x => x.Model.Id == linkedId)
                    ?.DisableProfileAttribute(message);
            }

            // The cabinet-admin flag defaults to false when the cabinet info result is null.
            this.DisableReadOnlyAttributes(echoingServiceAdapter.GetCabinetInfo(documentInfo.CabinetId).ToResult(null)?.IsUserCabinetAdmin ?? false);

            // Focus is set using the list passed in, whose items are the same view models wrapped
            // above.
            ProfileAttributesHelper.SetFocusToFirstInvalidProfile(profileAttributes);
        }
    }
}
