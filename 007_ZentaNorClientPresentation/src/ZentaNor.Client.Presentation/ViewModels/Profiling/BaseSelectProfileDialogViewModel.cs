/*
 * Provides the shared state and checks for dialogs that edit a document's profile attributes: the
 * attribute list, the selected template, and flags for template availability and bulk loading.
 * Subclasses create AcceptCommand and must call SetProfileAttributes before ValidateProfile,
 * because validation reads ProfileAttributes. SetProfileAttributes replaces the list, passes the
 * attribute models to promptIfEmptyHelper so it can update its required-field rules, and raises a
 * change notification. ValidateProfile shows errors on every attribute and only runs the
 * empty-field prompt once all attributes are valid. A subscription on AreProfileAttributesLoading
 * resets the dialog when a bulk load finishes.
 */
using System.Linq;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Infrastructure.ProfileAttribureGroups;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Extensions;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Rest.Contracts.Models.V1;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.Profiling
{
    public class BaseSelectProfileDialogViewModel : DialogReactiveObject, IProfileTemplatesAwareViewModel
    {
        /// <summary>
        /// Assigned only through SetProfileAttributes and may be null when a caller passes no list.
        /// </summary>
        private ProfileAttributesReactiveList profileAttributes;

        /// <summary>
        /// Gets or sets selected profile template.
        /// </summary>
        private NdProfileTemplate selectedProfileTemplate;

        public NdProfileTemplate SelectedProfileTemplate
        {
            get
            {
                return this.selectedProfileTemplate;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref this.selectedProfileTemplate, value);
            }
        }

        public ProfileAttributesReactiveList ProfileAttributes => this.profileAttributes;

        private bool areProfileTemplatesEnabled;
        /// <summary>
        /// Protected so subclasses can use it; the same instance is used for required-field updates
        /// and for the prompt run during validation.
        /// </summary>
        protected IPromptIfEmptyHelper promptIfEmptyHelper;
        

        public bool AreProfileTemplatesEnabled
        {
            get
            {
                return this.areProfileTemplatesEnabled;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref this.areProfileTemplatesEnabled, value);
            }
        }

        /// <summary>
        /// Plain property with no change notification; the loading subscription in the constructor
        /// reads it and clears it.
        /// </summary>
        public bool IsBunchLoad { get; set; }

        public bool AreProfileAttributesLoading
        {
            get => this.areProfileAttributesLoading;
            set => this.RaiseAndSetIfChanged(ref areProfileAttributesLoading, value);
        }

        private bool areProfileAttributesLoading;

        public BaseSelectProfileDialogViewModel(IExceptionLogger exceptionLogger,
                                                ViewModelFactory viewModelFactory,
                                                IMessageProvider messageProvider,
                                                INdProfileAttributesGroupAdapter ndProfileAttributesGroupAdapter,
                                                IPromptIfEmptyHelper promptIfEmptyHelper)
        {
            this.ViewModelFactory = viewModelFactory;
            this.NdProfileAttributesGroupAdapter = ndProfileAttributesGroupAdapter;
            this.promptIfEmptyHelper = promptIfEmptyHelper;
            this.Logger = exceptionLogger;
            this.MessageProvider = messageProvider;
            // Templates start enabled; set on the field so no change notification is raised during
            // construction.
            this.areProfileTemplatesEnabled = true;
            
            this.InitializeSelectedProfileTemplateSubscription();
            // The reset runs only when loading turns false while IsBunchLoad is set, and clearing
            // IsBunchLoad makes it run once per bulk load. For example, with IsBunchLoad true,
            // loading going true then false re-enables templates, clears the template and
            // revalidates; a later false does nothing.
            this.WhenAnyValue(vm => vm.AreProfileAttributesLoading)
                .SubscribeUISafe((loading) =>
                {
                    if (this.IsBunchLoad && !loading)
                    {
                        this.AreProfileTemplatesEnabled = true;
                        this.SelectedProfileTemplate = null;
                        this.IsBunchLoad = false;
                        this.ValidateProfileAttributes();
                    }
                }, Logger);
        }

        /// <summary>
        /// Returns true only when no attribute is invalid and CheckAndPrompt returns anything other
        /// than false; any other outcome moves focus to the first invalid attribute and returns
        /// false.
        /// </summary>
        protected bool ValidateProfile()
        {
            bool hasInvalidAttributes = false;

            this.ProfileAttributes.NullCheck(attributes =>
            {
                foreach (var viewModel in attributes)
                {
                    // The loop sets DisplayErrors on every attribute instead of stopping at the
                    // first invalid one, so all errors become visible together.
                    viewModel.DisplayErrors = true;

                    if (viewModel.IsValid == false)
                    {
                        hasInvalidAttributes = true;
                    }
                }
            });
            
            // The user is prompted about empty fields only after every attribute has passed
            // validation.
            if (hasInvalidAttributes == false)
            {
                var saveRulePassed = promptIfEmptyHelper.CheckAndPrompt(ProfileAttributes.Select(attribute => attribute.Model));

                if (saveRulePassed != false)
                {
                    return true;
                }
            }

            // Reached both when an attribute is invalid and when the prompt check fails.
            ProfileAttributesHelper.SetFocusToFirstInvalidProfile(ProfileAttributes);

            return false;
        }

        public void SetProfileAttributes(ProfileAttributesReactiveList attributesList, string cabinetId, bool isDocumentAdministrator, bool isNewDocument)
        {
            profileAttributes = attributesList;
            
            // With a null list, null is passed on as the model sequence.
            promptIfEmptyHelper.UpdateTreatAsRequired(
                attributesList?.Select(attribute => attribute.Model),
                cabinetId, 
                isDocumentAdministrator,
                isNewDocument);

            // ProfileAttributes is a get-only wrapper over the field, so bindings are only
            // refreshed by raising the notification by hand.
            this.RaisePropertyChanged(model => model.ProfileAttributes);
        }

        public IReactiveCommand<object> AcceptCommand { get; protected set; }

        public IExceptionLogger Logger { get; private set; }

        public IMessageProvider MessageProvider { get; private set; }

        public ViewModelFactory ViewModelFactory { get; private set; }

        public INdProfileAttributesGroupAdapter NdProfileAttributesGroupAdapter { get; private set; }
    }
}
