/*
 * Extends the version information dialog with editing of the document's name and profile. After
 * the base class fills DocumentInfo, SetDialogInfo copies the name into Name and builds linked
 * ProfileAttributes view models from the document's attributes. SaveNameAndProfile marks the
 * dialog busy, runs SaveChangedNameAndProfile on the given scheduler, and back on the UI thread
 * either shows the error flag or runs the base SaveDescription. The description is therefore only
 * stored once the rename and the profile have gone through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Rest.Contracts.Models;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// The version information dialog as opened from a list, whose controls carry a prefix in their automation ids; it also
    /// edits the document's name and profile, which its Save stores before the version's description.
    /// </summary>
    public class VersionInformationDialogViewModelExtended : VersionInformationDialogViewModel
    {
        private readonly IEchoingServiceAdapter echoingServiceAdapter;
        private readonly ViewModelFactory viewModelFactory;
        private string name;
        private List<ProfileAttributeViewModel> profileAttributes;

        public VersionInformationDialogViewModelExtended(IExceptionLogger exceptionLogger, IMessageProvider messageProvider, INdFileExplorerAdapter ndFileExplorerAdapter,
            IScheduler asyncSchedulerInstance, IKeyboardHelper keyboardHelper, ICabinetManagementAdapter cabinetManagementAdapter,
            IEchoingServiceAdapter echoingServiceAdapter, IDlpRuleChecker dlpRuleChecker, ViewModelFactory viewModelFactory)
            : base(exceptionLogger, messageProvider, ndFileExplorerAdapter, asyncSchedulerInstance, keyboardHelper, cabinetManagementAdapter, echoingServiceAdapter, dlpRuleChecker)
        {
            this.echoingServiceAdapter = echoingServiceAdapter;
            this.viewModelFactory = viewModelFactory;

            SaveNameAndProfile = ReactiveCommand.Create();
            // Busy is set before the work starts, so the dialog is locked while the server calls
            // run.
            SaveNameAndProfile
                .Do(_ => IsDialogBusy = true)
                .Select(_ => Observable.Start(SaveChangedNameAndProfile, asyncSchedulerInstance))
                .Switch()
                .SubscribeUISafe(saved =>
                {
                    // A failed save shows the error and keeps the dialog open for another try.
                    ShowInstantOperationsError = !saved;
                    IsDialogBusy = false;
                    if (saved)
                    {
                        // Reached only when both the rename and the profile were stored or
                        // unchanged.
                        SaveDescription.Execute(null);
                    }
                }, exceptionLogger);
        }

        public string AutomationIdPrefix { get; set; }

        /// <summary>Gets or sets whether the document's profile was changed through the dialog.</summary>
        public bool WereProfileAttributeChanged { get; protected set; }

        public string Name
        {
            get => name;
            set => this.RaiseAndSetIfChanged(ref name, value);
        }

        public List<ProfileAttributeViewModel> ProfileAttributes
        {
            get => profileAttributes;
            private set => this.RaiseAndSetIfChanged(ref profileAttributes, value);
        }

        public IReactiveCommand<object> SaveNameAndProfile { get; }

        protected override void SetDialogInfo(VersionInformationModel versionInformation, Exception exception)
        {
            base.SetDialogInfo(versionInformation, exception);
            // Runs after the base call so DocumentInfo is the one just received.
            Name = DocumentInfo?.Name;
            // A missing document or attribute list gives an empty list instead of null.
            var attributes = DocumentInfo?.ProfileAttributes?.ConvertAll(attribute => viewModelFactory.CreateProfileAttributeViewModel(attribute))
                ?? new List<ProfileAttributeViewModel>();
            // Links are resolved before the list is published, so bindings only see linked
            // attributes.
            ProfileAttributesHelper.ResolveLinkedAttributes(attributes);
            ProfileAttributes = attributes;
        }

        /// <summary>Renames the document and stores its profile where the user changed them; false where either failed.</summary>
        private bool SaveChangedNameAndProfile()
        {
            try
            {
                // No document yet counts as a failure, so the error is shown and the description
                // is not saved.
                if (DocumentInfo == null)
                {
                    return false;
                }

                // The rename is only sent when the name was edited; the old name goes with the new
                // one.
                if (Name != DocumentInfo.Name)
                {
                    // A rename that does not give true stops the save before the profile is sent.
                    if (!echoingServiceAdapter.RenameDocument(DocumentInfo.Id, DocumentInfo.Name, Name).ToResult(false))
                    {
                        return false;
                    }

                    // Updated only after success, so a later save compares against the name the
                    // server now holds.
                    DocumentInfo.Name = Name;
                }

                // the attributes' editors write into the document's own attributes and mark those the user changed
                if (DocumentInfo.ProfileAttributes?.Any(attribute => attribute.IsInitialValueChangedByUser) == true)
                {
                    // The whole attribute list is sent, not only the attributes marked as changed.
                    if (!echoingServiceAdapter.SetDocumentProfile(DocumentInfo.Id, DocumentInfo.ProfileAttributes).IsSuccessful)
                    {
                        return false;
                    }

                    // Stays true once set, even if a later save changes nothing.
                    WereProfileAttributeChanged = true;
                }

                return true;
            }
            catch (Exception e)
            {
                // Exceptions are logged and turned into false, so the UI shows the error instead
                // of the subscription failing.
                ExceptionLogger.Log(e);
                return false;
            }
        }
    }
}
