/*
 * Drives the dialog that saves a document comparison as an attachment. It turns the original and
 * revised ids from CompareDocumentsData into up to two document entries and waits until every
 * entry has reported its loading info. It then picks a default document, file extension and
 * generated description. Initialize must be called after construction. It wires the pipelines that
 * keep SelectedExtension in step with SelectedItem, validate AttachmentName on each change, and
 * enable SaveCommand only when a document is selected and the name isn't blank. Saving closes the
 * dialog only if the file name check and the description check both pass.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.IoC.Interfaces;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;

using static ZentaNor.Client.Presentation.Properties.Resources;

using ReactiveUI;

using System.Reactive;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class SaveAsAttachmentViewModel : ValidatedDialogReactiveObject
    {
        /// <summary>
        /// This is the upper bound on a generated description. GenerateDescription subtracts the
        /// fixed text of its format strings from it to find how many characters the document names
        /// may use.
        /// </summary>
        private const int MAX_DESCRIPTION_LENGTH = 1000;

        #region Private Fields

        private bool isLoading;
        private readonly IInjectionContainer container;
        private readonly IExceptionLogger logger;
        private readonly IMessageProvider messageProvider;
        private readonly IFileNameValidator fileNameValidator;
        private string attachmentName;
        private string description;
        private DocumentToSaveAttachmentViewModel selectedItem;
        private DocumentTypeFilterItem selectedExtension;
        /// <summary>
        /// This is the handle from the user error registration in Initialize. It is disposed when
        /// ViewUnloaded executes, so the handler ends with the dialog.
        /// </summary>
        private IDisposable errorHandlingDisposable;
        private CompareDocumentsData compareData;
        private bool isFileNameFocused;
        private string title;
        private string mainButtonCaption;
        private string initialExtension;

        #endregion

        #region Constructors

        public SaveAsAttachmentViewModel(IInjectionContainer container, 
            IExceptionLogger logger, 
            IMessageProvider messageProvider,
            ResizableDialogViewModel resizableDialogViewModel, 
            IFileNameValidator fileNameValidator)
          : base(nameof(AttachmentName))
        {
            this.container = container;
            this.logger = logger;
            this.messageProvider = messageProvider;
            this.fileNameValidator = fileNameValidator;

            this.Documents = new ReactiveList<DocumentToSaveAttachmentViewModel>();
            // An empty description lets HandleDocumentsLoaded replace it with a generated one. Any
            // text typed before loading finishes is kept.
            this.Description = string.Empty;
            this.ResizableDialogViewModel = resizableDialogViewModel;
            this.ResizableDialogViewModel.Initialize(this.GetType());
        }
        #endregion

        #region Properties

        public ReactiveList<DocumentToSaveAttachmentViewModel> Documents { get; }

        public DocumentToSaveAttachmentViewModel SelectedItem
        {
            get => selectedItem;
            set => this.RaiseAndSetIfChanged(ref selectedItem, value);
        }

        public bool IsLoading
        {
          get => isLoading;
          private set => this.RaiseAndSetIfChanged(ref isLoading, value);
        }

        public string AttachmentName
        {
            get => attachmentName;
            set => this.RaiseAndSetIfChanged(ref attachmentName, value);
        }

        public IList<DocumentTypeFilterItem> SupportedExtensions { get; private set; }

        public DocumentTypeFilterItem SelectedExtension
        {
            get => selectedExtension;
            set => this.RaiseAndSetIfChanged(ref selectedExtension, value);
        }

        public string Description
        {
            get => description;
            set => this.RaiseAndSetIfChanged(ref description, value);
        }

        public IReactiveCommand<object> ViewUnloaded { get; private set; }

        public ResizableDialogViewModel ResizableDialogViewModel { get; private set; }

        public IReactiveCommand<object> SaveCommand { get; private set; }

        public bool IsFileNameFocused
        {
          get => isFileNameFocused;
          set => this.RaiseAndSetIfChanged(ref isFileNameFocused, value);
        }

        public string Title
        {
          get => title;
          set => this.RaiseAndSetIfChanged(ref title, value);
        }

        public string MainButtonCaption
        {
          get => mainButtonCaption;
          set => this.RaiseAndSetIfChanged(ref mainButtonCaption, value);
        }

        /// <summary>
        /// This is the extension to preselect. The SelectedItem subscription uses it once when
        /// populateSelectedItem is set and then clears it. HandleDocumentsLoaded also uses it as
        /// the fallback when no document can be selected. The setter raises no notification.
        /// </summary>
        public string InitialExtension
        {
            get => initialExtension;
            set => initialExtension = value;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns null for an empty id. Otherwise it returns an entry resolved from the container
        /// and initialized with the id and a flag for whether it is the original side. Initialize
        /// waits on the entry's LoadingInfoObservable.
        /// </summary>
        private DocumentToSaveAttachmentViewModel InitDocumentToSaveComparisonViewModel(bool isOriginalDocument, string documentId = null)
        {
            if (!string.IsNullOrEmpty(documentId))
            {
                var result = container.Resolve<DocumentToSaveAttachmentViewModel>();
                result.Initialize(documentId, isOriginalDocument);

                return result;
            }
            else
                return null;
        }

        private void HandleDocumentsLoaded()
        {
            // The default is the first document that loaded and isn't locked, so a locked or
            // failed document is never preselected. When none qualifies, the SelectedItem
            // subscription never fires, so the extension is chosen here instead: InitialExtension
            // if it is supported, otherwise the first supported extension.
            SelectedItem = this.Documents.FirstOrDefault(d => d.IsLoadedSuccessfully == true && d.IsDocumentLocked == false);

            if (SelectedItem == null)
            {
                SelectedExtension = this.SupportedExtensions.FirstOrDefault(filter => filter.Extension == InitialExtension)
                                   ?? this.SupportedExtensions.FirstOrDefault();
            }

            // A description is generated only when every document has loaded, since
            // GenerateDescription reads their file names. It is also generated only if the field
            // is still empty, so text the user entered is kept.
            if (this.Documents.All(d => d.IsLoadedSuccessfully == true) && string.IsNullOrEmpty(this.Description))
                this.Description = GenerateDescription();

            IsLoading = false;
        }

        private void ValidateFileName(string name)
        {
            // An empty name clears errors instead of reporting one, because SaveCommand is already
            // disabled for a blank name.
            if (string.IsNullOrEmpty(name))
            {
                this.SetValidationErrors(Enumerable.Empty<string>());
                return;
            }

            // Validation runs on the trimmed name, so leading or trailing spaces on their own
            // never produce an error.
            var newName = name.Trim();
            var errors = this.fileNameValidator.ValidateFileName(this, newName)
                                             .Select(res => res.Message);

            this.SetValidationErrors(errors);
        }

        private string TruncateDocumentName(string filePath, string versionLabel, int maxLength)
        {
            var documentName = Path.GetFileName(filePath);
            var documentNameNoExtension = Path.GetFileNameWithoutExtension(documentName);

            // Version Formating is "v. 2.0"
            int versionFormattedLength = !string.IsNullOrEmpty(versionLabel) ? 3 + versionLabel.Length : 0;
            // Example: a maxLength of 400 and the label "2.0" reserve 6 characters, which leaves
            // 394 for the name. A 500-character name is cut to its first 393 characters plus a
            // trailing dot, 394 in all. The formatted version is then joined after a space.
            int docNameAvailableLength = maxLength - versionFormattedLength;

            var trimmedDocumentName = documentNameNoExtension;

            if (trimmedDocumentName.Length > docNameAvailableLength)
            {
                trimmedDocumentName = String.Join(String.Empty, documentName.Substring(0, docNameAvailableLength - 1), ".");
            }

            if (String.IsNullOrEmpty(versionLabel))
            {
                return trimmedDocumentName;
            }

            return String.Join(" ", trimmedDocumentName, String.Format(ZentaNor.Client.Presentation.Properties.Resources.VersionDisplayFormat, versionLabel));
        }

        private string GenerateDescription()
        {
            // The two-name format is used when there are two entries or one id is missing.
            // Otherwise both ids are present but only one entry exists, which Initialize produces
            // when the ids are equal. In that case the versions format names the document once and
            // shows both version labels.
            if (this.Documents.Count == 2 || String.IsNullOrEmpty(compareData.OriginalDocumentId) || String.IsNullOrEmpty(compareData.RevisedDocumentId))
            {
                // The format's length with empty names is its fixed text. Each name gets half of
                // what remains of 1000, rounded down. For example, 40 fixed characters leave 480
                // per name, including that name's version text.
                int documentDescriptionLength = String.Format(ComrasionOf2DocumentsDescriptionFormat, String.Empty, String.Empty).Length;
                int docNameAvailableLength = (MAX_DESCRIPTION_LENGTH - documentDescriptionLength) / 2;

                // A name comes from the loaded entry with the matching id. When no entry has that
                // id, it falls back to the local file name in compareData.
                var originalDocumentName = this.Documents.FirstOrDefault(doc => doc.Id == this.compareData.OriginalDocumentId)?.FileName
                                           ?? this.compareData.OriginalDocumentLocalFileName;
                var revisedDocumentName = this.Documents.FirstOrDefault(doc => doc.Id == this.compareData.RevisedDocumentId)?.FileName
                                           ?? this.compareData.RevisedDocumentLocalFileName;

                return String.Format(ComrasionOf2DocumentsDescriptionFormat, TruncateDocumentName(originalDocumentName, this.compareData.OriginalDocumentVersionLabel, docNameAvailableLength),
                                                                                          TruncateDocumentName(revisedDocumentName, this.compareData.RevisedDocumentVersionLabel, docNameAvailableLength));
            }

            // Here the version labels are part of the fixed text, so all remaining room goes to
            // the single file name, which is truncated without a version suffix.
            int descriptionLength = String.Format(ComrasionOf2DocumentsVerionsDescriptionFormat, String.Empty, this.compareData.OriginalDocumentVersionLabel, this.compareData.RevisedDocumentVersionLabel)
                                    .Length;
            int docNameAvailableLength2 = MAX_DESCRIPTION_LENGTH - descriptionLength;

            return String.Format(ComrasionOf2DocumentsVerionsDescriptionFormat, TruncateDocumentName(this.Documents[0].FileName, null, docNameAvailableLength2),
                                                                                   this.compareData.OriginalDocumentVersionLabel,
                                                                                   this.compareData.RevisedDocumentVersionLabel);
        }
        #endregion

        #region Public methods

        public void Initialize(IList<DocumentTypeFilterItem> supportedExtensions, CompareDocumentsData compareData, bool populateSelectedItem = false)
        {
            this.compareData = compareData;

            // The original is added first, so Documents[0] is the original whenever its id is
            // present.
            if (!String.IsNullOrEmpty(compareData.OriginalDocumentId))
            {
                var originalDoc = InitDocumentToSaveComparisonViewModel(true, compareData.OriginalDocumentId);

                if (originalDoc != null)
                    this.Documents.Add(originalDoc);
            }

            // Equal ids mean one document in two versions, so only one entry is added, and
            // GenerateDescription switches to the versions format.
            if (compareData.OriginalDocumentId != compareData.RevisedDocumentId && !String.IsNullOrEmpty(compareData.RevisedDocumentId))
            {
                var revisedDoc = InitDocumentToSaveComparisonViewModel(false, compareData.RevisedDocumentId);

                if (revisedDoc != null)
                    this.Documents.Add(revisedDoc);
            }

            this.Title = ZentaNor.Client.Presentation.Properties.Resources.SaveAsAttachmentDialogTitle;

            this.MainButtonCaption = ZentaNor.Client.Presentation.Properties.Resources.SaveCaption;

            this.IsLoading = true;

            // Zip emits once every entry's LoadingInfoObservable has produced a value. That
            // emission is the signal that all documents have finished loading.
            this.Documents.Select(doc => doc.LoadingInfoObservable)
                          .Zip(x => x)
              .SubscribeUISafe(_ => this.HandleDocumentsLoaded(), logger);

            // Selecting here only works for an entry that has already finished loading. Otherwise
            // HandleDocumentsLoaded makes the choice later.
            if (populateSelectedItem)
            {
              var supportedDocument = Documents.FirstOrDefault(i => i.IsLoadedSuccessfully == true && !i.IsDocumentLocked);
              SelectedItem = supportedDocument;
            }

            this.SupportedExtensions = supportedExtensions;

            this.AttachmentName = ZentaNor.Client.Presentation.Properties.Resources.RenviDexComparison;

            // WhenAnyValue emits the current value when it subscribes, so an item selected above
            // is handled at once. InitialExtension wins only once, and only with
            // populateSelectedItem. Later selections follow the document's own extension and fall
            // back to the first supported one.
            this.WhenAnyValue(vm => vm.SelectedItem)
                .Where(item => item != null)
                .Subscribe(item =>
                {
                    if (!String.IsNullOrEmpty(InitialExtension) & populateSelectedItem)
                    {
                        SelectedExtension = this.SupportedExtensions.FirstOrDefault(filter => filter.Extension == InitialExtension);
                        InitialExtension = null;
                    }
                    else
                    {
                        this.SelectedExtension = this.SupportedExtensions.FirstOrDefault(filter => filter.Extension == item.FileExtension);
                    }

                    if (this.SelectedExtension == null)
                    {
                        this.SelectedExtension = this.SupportedExtensions.First();
                    }

                });

            // This runs for the default name set just above and again for every later edit, which
            // keeps the validation errors current.
            this.WhenAnyValue(vm => vm.AttachmentName)
                .Subscribe(ValidateFileName);

            // While the dialog is open, any UserError that is raised is answered with
            // CancelOperation instead of a prompt.
            this.errorHandlingDisposable = UserError.RegisterHandler(_ =>
            {
                return Observable.Return(RecoveryOptionResult.CancelOperation);
            });

            this.ViewUnloaded = ReactiveCommand.Create().OnExecuteCompleted(_ =>
            {
                this.errorHandlingDisposable?.Dispose();
            });

            // Can-execute is recomputed whenever SelectedItem or AttachmentName changes. A
            // document must be selected and the trimmed name must be non-empty.
            SaveCommand = ReactiveCommand.Create(
          this.WhenAnyValue(vm => vm.SelectedItem).Select(_ => Unit.Default)
              .Merge(
                  this.WhenAnyValue(vm => vm.AttachmentName).Select(_ => Unit.Default)
                  )
                .Select(_=>SelectedItem!=null && !string.IsNullOrEmpty(AttachmentName?.Trim())),null)
                .OnExecuteCompleted(_ =>
                {
                  // Focus is cleared first, so setting it back to true on a validation error
                  // raises a change even when the field was already marked as focused.
                  IsFileNameFocused = false;

                  if (HasErrors)
                  {
                    IsFileNameFocused = true;

                    return;
                  }

                  // The description is checked only at save time, not while typing. A failure
                  // shows a message and keeps the dialog open.
                  if(!VersionDescriptionValidator.Validate(Description))
                  {
                    messageProvider.ShowError(ZentaNor.Client.Presentation.Properties.Resources.InvalidVersionDescription);

                    return;
                  }

                  // The dialog closes with true as its result only after both checks have passed.
                  CloseDialogCommand.Execute(true);
                });
        }
        #endregion
    }
}
