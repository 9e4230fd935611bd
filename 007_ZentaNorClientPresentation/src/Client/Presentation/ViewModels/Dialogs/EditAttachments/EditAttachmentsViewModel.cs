/*
 * Drives a dialog for renaming attachments and marking supported ones for conversion to PDF.
 * Initialize fills the list and starts a background load that checks authentication, writes the
 * maximum allowed name length into every attachment and, when something is convertible, probes
 * which Office applications are registered for COM. Per-item change tracking and the ConvertAll
 * tri-state keep the "convert all" checkbox and the individual checkboxes in step.
 * EditAttachmentsCommand checks authentication again, validates every attachment, then runs the
 * caller's rename function on a scheduler and reports failures before closing. IsLoading blocks
 * closing while work is pending.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Infrastructure;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.IoC.Interfaces;
using ReactiveUI;
using ZentaNor.Client.Presentation.Properties;
using Resources = ZentaNor.Client.Presentation.Properties.Resources;
using ZentaNor.Client.Common.Helpers;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class EditAttachmentsViewModel : DialogReactiveObject
    {
        private readonly IInjectionContainer container;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IAuthenticationAdapter authenticationAdapter;
        private readonly ILoginProvider loginProvider;
        /// <summary>
        /// Scheduler passed to the authentication check and used to run the rename function.
        /// </summary>
        private readonly IScheduler asyncSchedulerInstance;
        private readonly IEchoingServiceAdapter echoingService;
        private readonly IMessageProvider messageProvider;

        /// <summary>
        /// Set by Initialize and called with all attachments. The two flags of its result choose
        /// which error message appears, so it must be set before EditAttachmentsCommand runs.
        /// </summary>
        private Func<IEnumerable<AttachmentViewModel>, EditAttachmentsResult> renameFunction;

        private bool isLoading;
        private AttachmentViewModel selectedAttachment;
        /// <summary>
        /// Tri-state for the "convert all" checkbox. It is true or false when every eligible
        /// attachment agrees, and null when they differ.
        /// </summary>
        private bool? convertAll;
        /// <summary>
        /// Written inside the authentication callback and read by LoadViewModeData's subscriber. It
        /// is assigned only when some attachment is a supported format, which is the only case in
        /// which it is read.
        /// </summary>
        private InstalledOfficeAppsInfo installedOfficeAppsInfo;
        private bool areThereDocumentsToConvertByExistingOfficeApp;

        public EditAttachmentsViewModel(IInjectionContainer container, IExceptionLogger exceptionLogger, IAuthenticationAdapter authenticationAdapter, ILoginProvider loginProvider, IScheduler asyncSchedulerInstance, IEchoingServiceAdapter echoingService, IMessageProvider messageProvider, ResizableDialogViewModel resizableDialogViewModel)
        {
            this.container = container;
            this.exceptionLogger = exceptionLogger;
            this.authenticationAdapter = authenticationAdapter;
            this.loginProvider = loginProvider;
            this.asyncSchedulerInstance = asyncSchedulerInstance;
            this.echoingService = echoingService;
            this.messageProvider = messageProvider;
            ResizableDialogViewModel = resizableDialogViewModel;
            ResizableDialogViewModel.Initialize(GetType());

            // With change tracking enabled, ItemChanged fires when a property of any attachment
            // changes. The conversion subscriptions depend on this.
            Attachments = new ReactiveList<AttachmentViewModel>
            {
                ChangeTrackingEnabled = true
            };
            CreateAttachmentsConversionSubscriptions();

            EditAttachmentsCommand = ReactiveCommand.Create();
            // Each execution sets IsLoading and starts a fresh authentication check and
            // name-length refresh. Switch keeps only the newest one, so a late result from an
            // earlier click is ignored.
            EditAttachmentsCommand
                .Do(_ => IsLoading = true)
                .Select(_ => UpdateMaxAllowedNameLength())
                .Switch()
                .SubscribeUISafe(canStartEditing => OnEditAttachments(canStartEditing), exceptionLogger);

            SwitchSelectedItemToEditModeCommand = ReactiveCommand.Create()
                                                  .OnExecuteCompletedSafe(_ =>
                                                                          {
                                                                              // Acts on SelectedAttachment and enters edit mode
                                                                              // only when the attachment's own command allows it.
                                                                              if (SelectedAttachment.GoToEditModeCommand.CanExecute(null))
                                                                              {
                                                                                  SelectedAttachment.GoToEditModeCommand.Execute(null);
                                                                              }
                                                                          }, exceptionLogger);

            SwitchCheckedStateToSelectedItem = ReactiveCommand.Create()
                                                    .OnExecuteCompletedSafe(_ =>
                                                                            {
                                                                                // Only a supported-format attachment whose
                                                                                // application was found can be toggled. This is the
                                                                                // same eligibility rule the ConvertAll logic uses.
                                                                                if (SelectedAttachment.IsSupportedFormat
                                                                                    && SelectedAttachment.IsAppropriateApplicationInstalled)
                                                                                {
                                                                                    SelectedAttachment.ShouldBeConvertedToPdf = !SelectedAttachment.ShouldBeConvertedToPdf;
                                                                                }
                                                                            }, exceptionLogger);

            // ImmediateScheduler delivers the closing notification synchronously, so OnViewClosing
            // can set Cancel before the closing event finishes.
            ViewClosing = ReactiveCommand.Create(null, ImmediateScheduler.Instance)
                                         .OnExecuteCompleted(cancelEventArgs => OnViewClosing((CancelEventArgs)cancelEventArgs));
        }

        private void LoadViewModeData()
        {
            IsLoading = true;
            // Observable.Start yields the authentication observable itself, so Switch flattens it
            // into the boolean result. This call also asks for installed-application detection.
            Observable.Start(() => UpdateMaxAllowedNameLength(checkAvailableApplication: true))
                .Switch()
                .Do(_ => IsLoading = false)
                .SubscribeUISafe(isAuthenticated =>
                                 {
                                     // An unauthenticated result closes the dialog without
                                     // touching the attachments.
                                     if (!isAuthenticated)
                                     {
                                         CloseDialogCommand.Execute(null);
                                         return;
                                     }

                                     foreach (var attachment in Attachments)
                                     {
                                         if (attachment.IsSupportedFormat)
                                         {
                                             // installedOfficeAppsInfo is set by the callback
                                             // above whenever a supported attachment exists, so it
                                             // is available for this call.
                                             attachment.DefineWhetherApplicationToConvertIsInstalled(installedOfficeAppsInfo);
                                         }
                                     }

                                     // Example: two supported attachments, one of whose
                                     // applications was found, gives true. If neither was found,
                                     // or no attachment is supported, the result is false.
                                     AreThereDocumentsToConvertByExistingOfficeApp = Attachments.Where(attachment => attachment.IsSupportedFormat)
                                                                                                .Any(attachment => attachment.IsAppropriateApplicationInstalled);
                                 }, exceptionLogger);
        }

        private void CreateAttachmentsConversionSubscriptions()
        {
            // Recomputes ConvertAll from the distinct ShouldBeConvertedToPdf values of eligible
            // attachments. No eligible items gives false, {true, true} collapses to the single
            // value true, and {true, false} has two values and gives null.
            Attachments.ItemChanged.SubscribeUISafe(_ =>
                                                    {
                                                        var selectedItems = Attachments
                                                            .Where(attachment => attachment.IsSupportedFormat && attachment.IsAppropriateApplicationInstalled)
                                                            .Select(attachment => attachment.ShouldBeConvertedToPdf)
                                                            .Distinct()
                                                            .ToList();

                                                        if (!selectedItems.Any())
                                                        {
                                                            ConvertAll = false;
                                                        }
                                                        else if (selectedItems.Count == 1)
                                                        {
                                                            ConvertAll = selectedItems.First();
                                                        }
                                                        else
                                                        {
                                                            ConvertAll = null;
                                                        }
                                                    }, exceptionLogger);

            // Pushes a definite ConvertAll value down to the eligible attachments. Null is the
            // mixed state and leaves them as they are.
            this.WhenAnyValue(vm => vm.ConvertAll).SubscribeUISafe(convertAllValue =>
                                                             {
                                                                 if (convertAllValue != null)
                                                                 {
                                                                     // Only mismatched items are written. Once all
                                                                     // eligible items agree, the ItemChanged
                                                                     // recomputation yields the same value,
                                                                     // RaiseAndSetIfChanged raises nothing, and the two
                                                                     // subscriptions stop triggering each other.
                                                                     foreach (var attachment in Attachments.Where(attachment =>                                 attachment.ShouldBeConvertedToPdf != convertAllValue.Value
                                                                                                                               && attachment.IsSupportedFormat
                                                                                                                               && attachment.IsAppropriateApplicationInstalled))
                                                                     {
                                                                         attachment.ShouldBeConvertedToPdf = convertAllValue.Value;
                                                                     }
                                                                 }
                                                             }, exceptionLogger);
        }

        private void OnEditAttachments(bool canStartEditing)
        {
            // Receives the authentication result from EditAttachmentsCommand. False closes the
            // dialog without saving anything.
            if (!canStartEditing)
            {
                IsLoading = false;
                CloseDialogCommand.Execute(null);
                return;
            }

            foreach (var attachment in Attachments)
            {
                // Validation is shown on every attachment first, so all errors become visible at
                // once, not just the first.
                attachment.ShowValidation();
            }

            var firstInvalidAttachment = Attachments.FirstOrDefault(attachment => attachment.HasErrors);
            if (firstInvalidAttachment != null)
            {
                IsLoading = false;
                // IsLoading is cleared so the user can fix the name, or close the dialog, while
                // the first invalid attachment is opened for editing.
                firstInvalidAttachment.GoToEditModeCommand.Execute(null);
            }
            else
            {
                // The rename function runs on asyncSchedulerInstance. The Do error handler clears
                // IsLoading because on failure the success callback never runs, and OnViewClosing
                // would otherwise keep refusing to close.
                Observable.Start(() => renameFunction(Attachments), asyncSchedulerInstance)
                      .Do(_ => { }, _ => IsLoading = false)
                      .SubscribeUISafe(results =>
                                       {
                                           IsLoading = false;

                                           // Theoretically we can do both (convert and rename) operations so we need to take this into account
                                           //  in the message we show in the pop up window te user
                                           if (results.WasRenamedSuccessfuly == false && results.WasConvertedToPdfSeccessfuly)
                                           {
                                               messageProvider.ShowError(Resources.DocumentsWerentRenamedCaption, false, false);
                                           }
                                           else if (results.WasRenamedSuccessfuly && results.WasConvertedToPdfSeccessfuly == false)
                                           {
                                               messageProvider.ShowError(Resources.DocumentsWerentConvertedToPDFCaption, false, false);
                                           }
                                           else if (results.WasRenamedSuccessfuly == false && results.WasConvertedToPdfSeccessfuly == false)
                                           {
                                               messageProvider.ShowError(Resources.DocumentsWerentRenamedAndConverted, false, false);
                                           }

                                           // Every outcome closes the dialog. When both flags are
                                           // true, no message is shown first.
                                           CloseDialogCommand.Execute(null);
                                       }, exceptionLogger);
            }
        }

        /// <summary>
        /// Returns the authentication check as an observable of bool. Its callback writes one
        /// maximum name length into every attachment and, when asked, fills
        /// installedOfficeAppsInfo, probing only if some attachment is a supported format.
        /// </summary>
        private IObservable<bool> UpdateMaxAllowedNameLength(bool checkAvailableApplication = false)
        {
            return AuthenticationChecker.CheckAuthenticationState(authenticationAdapter, loginProvider, asyncSchedulerInstance, exceptionLogger, () =>
                                                                   {
                                                                       var maxAllowedAttachmentsNameLength = echoingService.GetMaxAllowedAttachmentNameLength();
                                                                       foreach (var attachment in Attachments)
                                                                       {
                                                                           attachment.MaxAllowedAttachmentsName = maxAllowedAttachmentsNameLength;
                                                                       }
                                                                       if (checkAvailableApplication)
                                                                       {
                                                                           if (Attachments.Any(attachment => attachment.IsSupportedFormat))
                                                                           {
                                                                            installedOfficeAppsInfo = GetInstalledOfficeApplication();
                                                                           }
                                                                       }
                                                                   });
        }

        private InstalledOfficeAppsInfo GetInstalledOfficeApplication()
        {
            // Here we get those attachments that can be converted, and after that
            // we filter them by known extension (like "docx", "xls", etc.)
            var supportedAttachments = Attachments.Where(attachment => attachment.IsSupportedFormat).ToList();

            // Each of the four flags pairs one extension check with one COM ProgID.
            return new InstalledOfficeAppsInfo(isWordAppInstalled: CheckOfficeAppIsInstalled(supportedAttachments, PdfConversionHelper.IsWordExtension, "Word.Application"),
                                               isExcelAppInstalled: CheckOfficeAppIsInstalled(supportedAttachments, PdfConversionHelper.IsExcelExtension, "Excel.Application"),
                                               isPowerPointAppInstalled: CheckOfficeAppIsInstalled(supportedAttachments, PdfConversionHelper.IsPowerPointExtension, "PowerPoint.Application"),
                                               isVisioAppInstalled: CheckOfficeAppIsInstalled(supportedAttachments, PdfConversionHelper.IsVisioExtension, "Visio.Application")
                                              );
        }

        private bool CheckOfficeAppIsInstalled(IEnumerable<AttachmentViewModel> supportedAttachments,
                                               Func<string, bool> isOfficeAppicationDocumentExistsCheck,
                                               string officeAppComObjectName)
        {
            // The && short-circuits, so the ProgID lookup happens only when some attachment has a
            // matching extension. Type.GetTypeFromProgID returns null when the ProgID is not
            // registered.
            return supportedAttachments.Any(attachment => isOfficeAppicationDocumentExistsCheck(attachment.Model.AttachmentExtension))
                && Type.GetTypeFromProgID(officeAppComObjectName) != null;
        }

        private void OnViewClosing(CancelEventArgs args)
        {
            // Refuses any close attempt while an operation is running. Once IsLoading is false,
            // the window may close.
            if (IsLoading)
            {
                args.Cancel = true;
            }
        }

        /// <summary>
        /// Must be called before the dialog is used. It stores the rename function, wraps each
        /// model in a container-resolved AttachmentViewModel, and selects the first item, which is
        /// null when there are none. The header follows whether anything is convertible.
        /// </summary>
        public void Initialize(IEnumerable<AttachmentModel> attachmentsModels, Func<IEnumerable<AttachmentViewModel>, EditAttachmentsResult> renameFunction)
        {
            this.renameFunction = renameFunction;

            foreach (var attachment in attachmentsModels.Select(attachment =>
                                                                {
                                                                    var newAttachment = container.Resolve<AttachmentViewModel>();
                                                                    newAttachment.Initialize(attachment);
                                                                    return newAttachment;
                                                                }))
            {
                Attachments.Add(attachment);
            }

            SelectedAttachment = Attachments.FirstOrDefault();
            AreThereAnythingToConvert = Attachments.Any(attachment => attachment.IsSupportedFormat);
            HeaderCaption = AreThereAnythingToConvert
                            ? Resources.ConvertToPDFCaptionAddition
                            : Resources.EditAttachmentsCaption;

            // Started last because the load iterates the attachments added above.
            LoadViewModeData();
        }

        public ReactiveList<AttachmentViewModel> Attachments                { get; private set; }
        public IReactiveCommand<object>          EditAttachmentsCommand     { get; private set; }
        public IReactiveCommand<object>          SwitchSelectedItemToEditModeCommand { get; private set; }
        public IReactiveCommand<object>          SwitchCheckedStateToSelectedItem { get; private set; }
        public IReactiveCommand<object>          ViewClosing                { get; private set; }

        public bool IsLoading
        {
            get
            {
                return isLoading;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref isLoading, value);
            }
        }

        public AttachmentViewModel SelectedAttachment
        {
            get
            {
                return selectedAttachment;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref selectedAttachment, value);
            }
        }

        public bool? ConvertAll
        {
            get
            {
                return convertAll;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref convertAll, value);
            }
        }

        /// <summary>
        /// Set once in Initialize without change notification, so later changes would not reach
        /// bindings.
        /// </summary>
        public bool AreThereAnythingToConvert { get; private set; }

        public bool AreThereDocumentsToConvertByExistingOfficeApp
        {
            get
            {
                return areThereDocumentsToConvertByExistingOfficeApp;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref areThereDocumentsToConvertByExistingOfficeApp, value);
            }
        }

        public string HeaderCaption { get; private set; }

        public ResizableDialogViewModel ResizableDialogViewModel { get; private set; }
    }
}
