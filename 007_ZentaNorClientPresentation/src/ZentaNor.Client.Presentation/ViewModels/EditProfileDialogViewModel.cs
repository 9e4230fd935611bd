/*
 * Drives a profile-editing dialog. Initialize stores the title, caption, optional templates and
 * flags, and wraps the given attribute models into view models with their links resolved.
 * AcceptCommand hands its work to the task factory helper. That work marks every attribute to show
 * errors, then either focuses the first invalid attribute or closes the dialog with true. A watch
 * on AreProfileAttributesLoading finishes a bunch load once loading stops: it re-enables
 * templates, clears the selected template, resets IsBunchLoad and validates the attributes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Disposables;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Rest.Client.DTO;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class EditProfileDialogViewModel : DialogReactiveObject, IProfileTemplatesAwareViewModel
    {
        readonly ViewModelFactory viewModelFactory;
        ObservableCollection<ProfileAttributeViewModel> profileAttributes;
        NdProfileTemplate selectedProfileTemplate;
        ICollection<NdProfileTemplate> profileTemplates;
        bool areProfileTemplatesEnabled;
        bool areProfileAttributesLoading;
        bool showProfileTemplates;
        string dialogTitle;
        string acceptButtonCaption;
        bool validateData;

        public EditProfileDialogViewModel(
            IExceptionLogger exceptionLogger,
            ViewModelFactory viewModelFactory,
            ITaskFactoryHelper taskFactoryHelper,
            IMessageProvider messageProvider)
        {
            this.viewModelFactory = viewModelFactory;
            this.Logger = exceptionLogger;
            this.MessageProvider = messageProvider;

            // Templates start enabled; the bunch-load handler below sets this back to true after
            // loading.
            this.areProfileTemplatesEnabled = true;

            this.AcceptCommand = ReactiveCommand.Create();
            this.AcceptCommand.SubscribeSafe(
                _ =>
                {
                    // The validation and the close or focus step run inside the task started by
                    // taskFactoryHelper, not directly in the command subscriber.
                    taskFactoryHelper.StartNew(
                        () =>
                        {
                            var hasInvalidAttributes = false;
                            // With validateData false, hasInvalidAttributes stays false and the
                            // dialog closes without checking anything.
                            if (this.validateData)
                            {
                                this.ProfileAttributes.NullCheck(attributes =>
                                {
                                    foreach (var attribute in attributes)
                                    {
                                        // The loop does not stop at the first invalid attribute,
                                        // so every attribute is switched to show its errors before
                                        // focus moves.
                                        attribute.DisplayErrors = true;
                                        if (!attribute.IsValid)
                                        {
                                            hasInvalidAttributes = true;
                                        }
                                    }
                                });
                            }

                            if (hasInvalidAttributes)
                            {
                                this.ProfileAttributes.SetFocusToFirstInvalidProfile();
                            }
                            else
                            {
                                // The true argument is what the close command receives as its
                                // value for an accepted dialog.
                                this.CloseDialogCommand.Execute(true);
                            }
                        });
                }, exceptionLogger);

            this.InitializeSelectedProfileTemplateSubscription();

            this.WhenAnyValue(vm => vm.AreProfileAttributesLoading)
                .SubscribeUISafe(
                    loading =>
                    {
                        // Both conditions must hold, so the reset happens only when loading ends
                        // during a bunch load; clearing IsBunchLoad stops it repeating on later
                        // loading changes.
                        if (this.IsBunchLoad && !loading)
                        {
                            this.AreProfileTemplatesEnabled = true;
                            this.SelectedProfileTemplate = null;
                            this.IsBunchLoad = false;
                            this.ValidateProfileAttributes();
                        }
                    }, exceptionLogger);
        }

        /// <summary>
        /// The title, caption, templates and flags are replaced on every call, even when the early
        /// return below skips rebuilding the attributes.
        /// </summary>
        public void Initialize(List<ProfileAttribute> attributes, string dialogTitle, string acceptButtonCaption, ICollection<NdProfileTemplate> profileTemplates = null, bool showProfileTemplates = true,
            bool validateData = true)
        {
            this.dialogTitle = dialogTitle;
            this.acceptButtonCaption = acceptButtonCaption;
            this.showProfileTemplates = showProfileTemplates;
            this.profileTemplates = profileTemplates;
            this.validateData = validateData;

            // This is a reference comparison: passing the same list instance keeps the existing
            // attribute view models and whatever state they hold.
            if (this.AttributesData == attributes)
            {
                return;
            }

            this.AttributesData = attributes;
            if (this.AttributesData != null)
            {
                // ConvertAll keeps the order of AttributesData, so view models line up index by
                // index with the source attributes.
                var profileAttributeViewModels = this.AttributesData.ConvertAll(
                    a => this.viewModelFactory.CreateProfileAttributeViewModel(a, false));

                // Links are resolved on the plain list before it is wrapped, so the collection is
                // published to bindings already linked.
                ProfileAttributesHelper.ResolveLinkedAttributes(profileAttributeViewModels);
                this.ProfileAttributes = new ObservableCollection<ProfileAttributeViewModel>(profileAttributeViewModels);
            }
            else
            {
                // A null attribute list publishes a null collection rather than an empty one.
                this.ProfileAttributes = null;
            }
        }

        #region IProfileTemplateAwareViewModel Members
        public IReactiveCommand<object> AcceptCommand { get; private set; }

        public List<ProfileAttribute> AttributesData { get; private set; }

        public NdProfileTemplate SelectedProfileTemplate
        {
            get
            {
                return this.selectedProfileTemplate;
            }
            set
            {
                // RaiseAndSetIfChanged raises a change notification only when the value actually
                // differs.
                this.RaiseAndSetIfChanged(ref this.selectedProfileTemplate, value);
            }
        }

        public ObservableCollection<ProfileAttributeViewModel> ProfileAttributes
        {
            get
            {
                return this.profileAttributes;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref this.profileAttributes, value);
            }
        }

        public bool ShowProfileTemplates => this.showProfileTemplates;

        public ICollection<NdProfileTemplate> ProfileTemplates => this.profileTemplates;

        public string DialogTitle => this.dialogTitle;

        public string AcceptButtonCaption => this.acceptButtonCaption;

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
        public bool AreProfileAttributesLoading
        {
            get
            {
                return this.areProfileAttributesLoading;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref this.areProfileAttributesLoading, value);
            }
        }

        /// <summary>
        /// This is a plain flag with no change notification; it is read only by the
        /// AreProfileAttributesLoading subscription.
        /// </summary>
        public bool IsBunchLoad { get; set; }

        #endregion
        public IExceptionLogger Logger { get; private set; }

        public IMessageProvider MessageProvider { get; private set; }
    }
}
