/*
 * Runs a general profile attribute dialog. Initialize sets the title, the button caption and the
 * templates, and builds attribute view models from the raw ProfileAttribute models. It rebuilds
 * only when a different list instance is passed. AcceptCommand runs its work through
 * taskFactoryHelper. It validates only when validateData is set, then closes the dialog. This
 * dialog does not save anything itself; unlike the warning dialog, it has no busy state or saving
 * error.
 */
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using System;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Properties;
using ZentaNor.Client.Presentation.Extensions;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Rest.Contracts.Models.V1;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.Profiling
{
    /// <summary>
    /// Represents the view model for the profile select dialog.
    /// </summary>
    public class SelectProfileDialogViewModel : BaseSelectProfileDialogViewModel
    {
        /// <summary>
        /// Stored by Initialize; false lets accept close the dialog without validation.
        /// </summary>
        private bool validateData;

        public SelectProfileDialogViewModel(IExceptionLogger exceptionLogger,
                                            ViewModelFactory viewModelFactory,
                                            ITaskFactoryHelper taskFactoryHelper,
                                            IMessageProvider messageProvider,
                                            INdProfileAttributesGroupAdapter ndProfileAttributesGroupAdapter,
                                            IPromptIfEmptyHelper promptIfEmptyHelper, 
                                            ProfileTemplatesViewModel profileTemplateViewModel)
            : base(exceptionLogger, viewModelFactory, messageProvider, ndProfileAttributesGroupAdapter, promptIfEmptyHelper)
        {
            // Runs the handler through taskFactoryHelper.StartNew rather than directly in the
            // subscription.
            AcceptCommand = ReactiveCommand.Create();
            AcceptCommand
                .SubscribeSafe(_ =>
                               taskFactoryHelper.StartNew(() =>
                                                          {
                                                              // Short-circuits: with validateData false,
                                                              // ValidateProfile is never called, so no errors are
                                                              // shown and no empty-field prompt appears.
                                                              if (!validateData || this.ValidateProfile())
                                                              {
                                                                  CloseDialogCommand.Execute(true);
                                                              }
                                                          }),
                               exceptionLogger);

            this.ProfileTemplatesViewModel = profileTemplateViewModel;
            // Copies only later template selections, because ObservableForProperty skips the
            // current value.
            this.ProfileTemplatesViewModel.ObservableForProperty(vm => vm.SelectedProfileTemplate)
                .SubscribeUISafe(template => SelectedProfileTemplate = template.Value, Logger)
                .DisposeWith(this);
            ProfileTemplatesViewModel.DisposeWith(this);
        }

        public ProfileTemplatesViewModel ProfileTemplatesViewModel { get; private set; }

        public List<ProfileAttribute> AttributesData { get; private set; }

        public string DialogTitle { get; private set; }

        public string AcceptButtonCaption { get; private set; }

        /// <summary>
        /// All optional flags have defaults; hasCabinetAdminPermission defaults to true, so
        /// read-only attributes are treated as editable unless the caller says otherwise.
        /// </summary>
        public void Initialize(List<ProfileAttribute> attributes,
                               string cabinetId,
                               string dialogTitle,
                               string acceptButtonCaption,
                               NdProfileTemplate recentProfileTemplate = null,
                               ICollection<NdProfileTemplate> profileTemplates = null,
                               bool showProfileTemplates = true,
                               bool validateData = true,
                               bool originalAttributes = false,
                               bool dlpMove = false,
                               bool hasAdminPermission = false,
                               bool isNewDocument = false,
                               bool hasCabinetAdminPermission = true,
                               bool allowClosedAttributes = false)
        {
            this.validateData = validateData;
            this.DialogTitle = dialogTitle;
            this.AcceptButtonCaption = acceptButtonCaption;
            this.ProfileTemplatesViewModel.ShowProfileTemplates = showProfileTemplates;
            this.ProfileTemplatesViewModel.RecentProfileTemplate = recentProfileTemplate;
            // A null template collection is passed on as null.
            this.ProfileTemplatesViewModel.InitializeProfileTemplates(cabinetId, profileTemplates?.ToList());

            // Reference comparison: passing the same list instance again keeps the existing view
            // models and their edits, even if its items changed in place. A new instance, or a
            // change to or from null, rebuilds the list.
            if (AttributesData != attributes)
            {
                AttributesData = attributes;
                if (AttributesData != null)
                {
                    // ConvertAll creates new view models, so edits in the dialog do not change the
                    // ProfileAttribute objects in AttributesData directly.
                    var copy = AttributesData.ConvertAll(a => this.ViewModelFactory.CreateProfileAttributeViewModel(a, false, true, true, allowClosedAttributes));

                    // Linked attributes are resolved before the list is wrapped and grouped.
                    ProfileAttributesHelper.ResolveLinkedAttributes(copy);

                    // The grouping lookup is also skipped when groups are not configured; either
                    // way the list is built with null groups.
                    var reactiveProfileAttributes = new ProfileAttributesReactiveList(
                        copy,
                        this.NdProfileAttributesGroupAdapter.IsProfileGroupsConfigured() && attributes.Any() // If attributes is empty, don't group
                            ? this.NdProfileAttributesGroupAdapter.GetGroups(cabinetId, attributes.Select(i => i.Id).ToList())
                            : null);

                    this.SetProfileAttributes(reactiveProfileAttributes, cabinetId, hasAdminPermission, isNewDocument);

                    // Workspace attributes are disabled only when both flags are set, using the
                    // fixed resource message instead of a message from a rule check.
                    if (originalAttributes && dlpMove)
                    {
                        foreach (var profileAttributeViewModel in ProfileAttributes.Where(x => x.IsWorkspaceAttribute || x.IsWorkspaceOrganizedAttribute).ToList())
                        {
                            profileAttributeViewModel.DisableProfileAttribute(Resources.DlpRuleViolationMessage);
                        }

                        // As in the warning dialog, the attribute named by the first workspace
                        // attribute's LinkedId is disabled as well.
                        var linkedId = ProfileAttributes?.FirstOrDefault(x => x.IsWorkspaceAttribute)?.Model.Definition.LinkedId;
                        ProfileAttributes
                            ?.FirstOrDefault(x => x.Model.Id == linkedId)
                            ?.DisableProfileAttribute(Resources.DlpRuleViolationMessage);
                    }

                    this.DisableReadOnlyAttributes(hasCabinetAdminPermission);
                }
                else
                {
                    // A null list clears the attributes and still updates the helper and the
                    // change notification.
                    SetProfileAttributes(null, null, false, false);
                }
            }
        }
    }
}
