/*
 * Drives a dialog where the user picks attachments and a folder name, then hands the checked
 * attachments to a copy command. Initialize fills the list and sets a default name. ViewLoaded
 * checks authentication, loads the maximum name length, then checks every item and focuses the
 * name box. ZipAttachmentsCommand repeats that check, validates the name and executes
 * CopyAttachmentsToFolder, which nothing here assigns, so it is supplied through its public
 * setter. Its bool result reaches ZipCompleted, which clears IsBusy; IsBusy both disables the zip
 * command and cancels closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.IoC.Interfaces;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class ZipAttachmentsViewModel : ValidatedDialogReactiveObject
    {
        readonly IExceptionLogger exceptionLogger;

        readonly IInjectionContainer container;

        readonly IMessageProvider messageProvider;

        readonly IAuthenticationAdapter authenticationAdapter;

        readonly ILoginProvider loginProvider;

        readonly System.Reactive.Concurrency.IScheduler asyncSchedulerInstance;

        readonly IEchoingServiceAdapter echoingService;

        readonly IFileNameValidator fileNameValidator;

        string zipFolderName;

        bool isZipFolderNameFocused;

        bool isBusy;

        bool? isAllAttachmentsChecked;

        IReactiveCommand<bool> copyAttachmentsToFolder;

        /// <summary>
        /// Holds the subscription to the current CopyAttachmentsToFolder command's results and is
        /// replaced whenever that property changes.
        /// </summary>
        IDisposable zipSelectedDisposable;

        /// <summary>
        /// Set by UpdateMaxAllowedNameLength and passed to the validator; it stays 0 until the
        /// first authentication check completes.
        /// </summary>
        int maxAllowedNameLength;

        /// <summary>
        /// Stays false until the first zip attempt, so errors on the name are not shown while the
        /// user is still typing the first time.
        /// </summary>
        bool showValidationErrors;

        public ZipAttachmentsViewModel(
            IInjectionContainer container,
            IExceptionLogger exceptionLogger,
            IMessageProvider messageProvider,
            IAuthenticationAdapter authenticationAdapter,
            ILoginProvider loginProvider,
            System.Reactive.Concurrency.IScheduler asyncSchedulerInstance,
            IEchoingServiceAdapter echoingService,
            ResizableDialogViewModel resizableDialogViewModel,
            IFileNameValidator fileNameValidator)
            : base(nameof(ZipFolderName))
        {
            this.container = container;
            this.exceptionLogger = exceptionLogger;
            this.messageProvider = messageProvider;
            this.authenticationAdapter = authenticationAdapter;
            this.loginProvider = loginProvider;
            this.asyncSchedulerInstance = asyncSchedulerInstance;
            this.echoingService = echoingService;
            this.fileNameValidator = fileNameValidator;
            ResizableDialogViewModel = resizableDialogViewModel;

            ResizableDialogViewModel.Initialize(GetType());

            // Change tracking makes ItemChanged fire when a property of an item changes, such as
            // IsChecked; the tri-state checkbox and canZip both depend on it.
            AttachmentToZip = new ReactiveList<AttachmentToZipViewModel>
            {
                ChangeTrackingEnabled = true
            };

            AttachmentToZip
                .ItemChanged
                .SubscribeUISafe(
                    _ =>
                    {
                        // Collapses the items' IsChecked values into distinct values: {true, true}
                        // gives [true], so the header becomes true; {true, false} gives two
                        // values, so it becomes null; an empty list gives zero values, so it is
                        // also null.
                        var allCheckedItems = AttachmentToZip
                            .Select(attachment => attachment.IsChecked)
                            .Distinct()
                            .ToList();
                        IsAllAttachmentsChecked = allCheckedItems.Count == 1 ? allCheckedItems.FirstOrDefault() : (bool?)null;
                    },
                    exceptionLogger);

            this.WhenAnyValue(vm => vm.IsAllAttachmentsChecked)
                .SubscribeUISafe(
                    isAllAttachmentsChecked =>
                    {
                        if (isAllAttachmentsChecked.HasValue)
                        {
                            // Only mismatching items are flipped, and null (mixed) leaves them
                            // alone; each flip raises ItemChanged and recomputes the header, which
                            // settles on the same value once all items agree, so
                            // RaiseAndSetIfChanged stops the cycle.
                            foreach (var attachmentToZip in AttachmentToZip.Where(i => i.IsChecked != isAllAttachmentsChecked.Value))
                            {
                                attachmentToZip.IsChecked = isAllAttachmentsChecked.Value;
                            }
                        }
                    },
                    exceptionLogger);

            // The old subscription is disposed before any new one is made, so results from a
            // replaced command never reach ZipCompleted; a null command just leaves nothing
            // subscribed.
            this.WhenAnyValue(vm => vm.CopyAttachmentsToFolder)
                .Do(_ => zipSelectedDisposable.NullCheck(d => d.Dispose()))
                .Where(command => command != null)
                .SubscribeSafe(
                    command => { zipSelectedDisposable = CreateCopyAttachmentsCommandSubscription(command); },
                    exceptionLogger);

            // Each trigger maps to true only to force a fresh CanExecuteZip evaluation;
            // WhenAnyValue emits the current value on subscription, so the initial state is
            // evaluated too.
            var canZip = Observable
                .Merge(
                    this.WhenAnyValue(vm => vm.ZipFolderName).Select(_ => true),
                    this.WhenAnyValue(vm => vm.IsBusy).Select(_ => true),
                    AttachmentToZip
                        .ItemChanged
                        .Select(_ => true))
                .Select(_ => CanExecuteZip());

            // Once a zip attempt has turned on showValidationErrors, every edit of the name is
            // revalidated live.
            this.WhenAnyValue(vm => vm.ZipFolderName)
                .Where(_ => showValidationErrors)
                .SubscribeUISafe(
                    name => { ValidateViewModel(); },
                    exceptionLogger);

            // IsBusy is set as soon as the command runs, and Switch drops the result of an
            // earlier, unfinished authentication check if the command fires again.
            ZipAttachmentsCommand = ReactiveCommand.Create(canZip);

            // Determine loading the max file name length for attachment from the file service
            ZipAttachmentsCommand
                .Do(_ => IsBusy = true)
                .Select(_ => UpdateMaxAllowedNameLength())
                .Switch()
                .SubscribeUISafe(
                    canStartArchivation => { ValidateDataAndExecuteZip(canStartArchivation); },
                    exceptionLogger);

            // Switch keeps only the latest authentication check if the view reports loading more
            // than once.
            ViewLoaded = ReactiveCommand.Create();

            ViewLoaded
                .Do(_ => IsBusy = true)
                .Select(_ => UpdateMaxAllowedNameLength())
                .Switch()
                .Do(
                    _ =>
                    {
                        // These run whatever the authentication outcome; checking all items here
                        // flows through the IsAllAttachmentsChecked subscription into every item.
                        IsBusy = false;
                        IsZipFolderNameFocused = true;
                        IsAllAttachmentsChecked = true;
                    })
                .Where(isAuthenticated => !isAuthenticated)
                .SubscribeUISafe(
                    _ => { CloseDialogCommand.Execute(null); },
                    exceptionLogger);

            // The immediate scheduler runs OnViewClosing synchronously during Execute, so Cancel
            // is already set when the caller reads the CancelEventArgs.
            ViewClosing = ReactiveCommand
                .Create(scheduler: System.Reactive.Concurrency.ImmediateScheduler.Instance)
                .OnExecuteCompleted(
                    cancelEventArgs => { OnViewClosing((CancelEventArgs)cancelEventArgs); });
        }

        void OnViewClosing(CancelEventArgs args)
        {
            if (IsBusy)
            {
                // prevent closing of dialog when work is executing
                args.Cancel = true;
            }
        }

        /// <summary>
        /// Replaces any previous items; each wrapper is resolved from the container and filled from
        /// its model, and the name is reset to the default resource text.
        /// </summary>
        public void Initialize(IEnumerable<AttachmentModel> attachmentsModels)
        {
            AttachmentToZip.Clear();
            AttachmentToZip.AddRange(attachmentsModels.Select(attachment =>
                                                              {
                                                                  var attachmentToZipViewModel = container.Resolve<AttachmentToZipViewModel>();
                                                                  attachmentToZipViewModel.InitializeData(attachment);

                                                                  return attachmentToZipViewModel;
                                                              }));

            ZipFolderName = Properties.Resources.ZipDefaultFolderName;
        }

        /// <summary>
        /// Example: name "docs", not busy, one item checked gives true; a name of only spaces or no
        /// checked items gives false.
        /// </summary>
        bool CanExecuteZip()
        {
            return !(string.IsNullOrWhiteSpace(ZipFolderName) ||
                     IsBusy == true ||
                     AttachmentToZip.Any(i => i.IsChecked) == false);
        }

        IDisposable CreateCopyAttachmentsCommandSubscription(IReactiveCommand<bool> command)
        {
            var compositeDisposable = new System.Reactive.Disposables.CompositeDisposable();

            compositeDisposable.Add(
                command.SubscribeSafe(
                    result => { ZipCompleted(result); },
                    exceptionLogger));

            return compositeDisposable;
        }

        void ValidateDataAndExecuteZip(bool canStartArchivation)
        {
            // A false result from the authentication check closes the dialog without zipping.
            if (canStartArchivation == false)
            {
                IsBusy = false;
                CloseDialogCommand.Execute(null);
                return;
            }

            // On validation errors the dialog stays open and becomes idle again so the user can
            // fix the name.
            if (ValidateBeforeZip() == false)
            {
                IsBusy = false;
                return;
            }

            // start archivation and save to selected folder
            var filesToZip = AttachmentToZip
                .Where(i => i.IsChecked)
                .Select(i => i.AttachmentModel)
                .ToList();

            // IsBusy stays true here; only ZipCompleted clears it, so the dialog cannot close
            // while copying.
            CopyAttachmentsToFolder.Execute(Tuple.Create(filesToZip, ZipFolderName.Trim()));
        }

        bool ValidateBeforeZip()
        {
            showValidationErrors = true;
            ValidateViewModel();

            return !HasErrors;
        }

        void ValidateViewModel()
        {
            // The trimmed name is checked as a zip file name against the length loaded from the
            // service.
            var folderName = ZipFolderName.Trim();

            SetValidationErrors(fileNameValidator.ValidateAttachmentFileName(folderName, "zip", maxAllowedNameLength));
        }

        void ZipCompleted(bool zipResult)
        {
            IsBusy = false;

            if (zipResult == false)
            {
                // The message is chosen by how many items are checked: more than one uses the
                // plural text.
                var errorMessage = AttachmentToZip.Count(i => i.IsChecked) > 1 ? Resources.ZipFilesErrorMessage : Resources.ZipFileErrorMessage;
                messageProvider.ShowError(errorMessage, false, false);
                return;
            }

            CloseDialogCommand.Execute(null);
        }

        /// <summary>
        /// The bool result from the checker drives callers, while the callback stores the service's
        /// maximum name length as a side effect.
        /// </summary>
        IObservable<bool> UpdateMaxAllowedNameLength()
        {
            // Make use of the authentication checker to have the login dialog open up just in case,
            // and wait for the authentication process to complete before trying to send the request
            return AuthenticationChecker.CheckAuthenticationState(
                authenticationAdapter,
                loginProvider,
                asyncSchedulerInstance,
                exceptionLogger,
                () => { maxAllowedNameLength = echoingService.GetMaxAllowedAttachmentNameLength(); });
        }

        public string ZipFolderName
        {
            get { return zipFolderName; }
            set { this.RaiseAndSetIfChanged(ref zipFolderName, value); }
        }

        public bool IsZipFolderNameFocused
        {
            get { return isZipFolderNameFocused; }
            set { this.RaiseAndSetIfChanged(ref isZipFolderNameFocused, value); }
        }

        public bool IsBusy
        {
            get { return isBusy; }
            set { this.RaiseAndSetIfChanged(ref isBusy, value); }
        }

        public bool? IsAllAttachmentsChecked
        {
            get { return isAllAttachmentsChecked; }
            set { this.RaiseAndSetIfChanged(ref isAllAttachmentsChecked, value); }
        }

        public ResizableDialogViewModel ResizableDialogViewModel
        {
            get;
            private set;
        }

        public IReactiveList<AttachmentToZipViewModel> AttachmentToZip { get; private set; }

        public IReactiveCommand<object> ZipAttachmentsCommand { get; private set; }

        public IReactiveCommand<object> ViewLoaded { get; private set; }

        public IReactiveCommand<object> ViewClosing
        {
            get;
            private set;
        }

        /// <summary>
        /// Change notification on this setter is what triggers the resubscription set up in the
        /// constructor.
        /// </summary>
        public IReactiveCommand<bool> CopyAttachmentsToFolder
        {
            get { return copyAttachmentsToFolder; }
            set { this.RaiseAndSetIfChanged(ref copyAttachmentsToFolder, value); }
        }
    }
}
