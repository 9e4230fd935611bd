/*
 * A view model for one Outlook mail item, shown as a checkable and renamable row, with its
 * attachments as child rows of the same type. The public constructor builds the message and its
 * children through the private constructor, then links their tri-state check boxes so children
 * follow the parent's checked state. Names are edited through three commands: one enters edit
 * mode, one commits a trimmed name and one restores the name from before the edit. Every Name
 * change is validated and combined with the extension into ItemName. GetItemsToSave renames each
 * checked document through the Outlook helper and returns its model.
 */
using ReactiveUI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using System.IO;
using FileNameNormalization = ZentaNor.Client.Common.Contracts.Infrastructure.FileNameNormalization;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class MailItemViewModel : NotifyDataErrorInfoViewModelBase
    {
        #region Constants

        private const string PackUriScheme = "pack";
        private const string ApplicationUriScheme = "application";
        private const string FullEmailNameFormat = "{0}.{1}";

        /// <summary>
        /// The key passed to the validation base class and to RaiseAndSetIfChanged for Name, so
        /// validation errors attach to Name.
        /// </summary>
        private const string PropertyName = nameof(Name);

        private const string MsgIconUri =
            "pack://application:,,,/ZentaNor;component/Images/16x16/msg.gif";

        private const string MessageTextIconUri =
            "pack://application:,,,/ZentaNor;component/Images/16x16/eml.gif";

        private const string AttachmentIconUri =
            "pack://application:,,,/ZentaNor;component/Images/16x16/attachment.gif";

        #endregion Constants

        #region Fields

        /// <summary>
        /// Shared by all instances and keyed by pack URI, so repeated lookups of the same icon
        /// reuse one bitmap.
        /// </summary>
        private static readonly ConcurrentDictionary<string, BitmapSource> imagesCache =
            new ConcurrentDictionary<string, BitmapSource>();

        /// <summary>
        /// The name without extension at construction; MailItemNameChanged falls back to it when a
        /// plain attachment's name is cleared.
        /// </summary>
        private readonly string originalName;
        private readonly string extension;

        private readonly IOutlookDocumentHelper outlookDocumentHelper;

        private bool? checkedState;
        private bool isInEditMode;
        private bool setFocusToNameTxtBox;
        /// <summary>
        /// Snapshot of Name taken when edit mode starts; restore uses it, and so does
        /// RenameMailItem when the current name has validation errors.
        /// </summary>
        private string mailItemNameBeforeEdit;
        private string mailItemNameWithoutExtension;
        private string itemName;
        private bool bringIntoView;

        #endregion Fields

        public bool IsEnabled { get; set; } = true;

        public string DisabledTooltip { get; set; } = Resources.EncryptedEmailAttachmentToolTip;

        private MailItemViewModel(IDocument mailItem, IExceptionLogger exceptionLogger,
            IOutlookDocumentHelper outlookDocumentHelper, IEchoingServiceAdapter echoingServiceAdapter,
            bool isAttachment = false, bool isMessageText = false, bool isParentEncrypted = false)
            : base(PropertyName)
        {
            this.outlookDocumentHelper = outlookDocumentHelper;

            Model = mailItem;
            IsMessageText = isMessageText;
            IsAttachment = isAttachment;
            // An attachment is disabled only when its parent mail is encrypted and the adapter
            // reports that S/MIME decryption is off; the message row itself is always enabled.
            IsEnabled = !isAttachment || !isParentEncrypted || echoingServiceAdapter.GetFileSMIMEDecrypted();
            ItemName = MailSubjectHelper.GetMessageFileName(Model.FileName, isMessageText);
            // The message row always uses "msg"; attachments and message text take the extension
            // from their file name, so "notes.txt" gives "txt".
            extension = !isAttachment && !isMessageText
                ? "msg"
                : FileNameNormalization.GetFileExtensionWithoutDot(ItemName);
            mailItemNameWithoutExtension = !isAttachment && !isMessageText
                ? MailSubjectHelper.GetEmailNameWithoutExtension(ItemName)
                : Path.GetFileNameWithoutExtension(ItemName);
            originalName = mailItemNameWithoutExtension;
            ItemImage = GetItemImage(Model.FileName, isAttachment, isMessageText);

            // Edit mode can be entered only while this row is checked true; an unchecked or
            // indeterminate row disables the command.
            GoToEditMailItemNameModeCommand = ReactiveCommand.Create(this.WhenAnyValue(vm => vm.IsChecked)
                .Select(i => i == true));

            GoToEditMailItemNameModeCommand.SubscribeSafe(
                _ => { GoToEditMailItemNameMode(); },
                exceptionLogger).DisposeWith(this);

            MailItemNameChangedCommand = ReactiveCommand.Create();

            MailItemNameChangedCommand.SubscribeSafe(_ => { MailItemNameChanged(); }, exceptionLogger).DisposeWith(this);

            RestoreMailItemNameCommand = ReactiveCommand.Create();

            RestoreMailItemNameCommand.SubscribeSafe(_ => { RestoreMailItemName(); }, exceptionLogger).DisposeWith(this);

            // WhenAnyValue also emits the current value, so this runs once at construction and
            // then on every change. Name "Report" with Extension "msg" gives ItemName
            // "Report.msg"; with an empty extension, ItemName equals Name.
            this.WhenAnyValue(x => x.Name)
                .SubscribeUISafe(value =>
                {
                    ValidateSubject(value);

                    ItemName = string.IsNullOrWhiteSpace(Extension) ? value : string.Format(FullEmailNameFormat, value, Extension);
                }, exceptionLogger)
                .DisposeWith(this);

            // Child rows keep this empty list; the public constructor replaces it with a
            // change-tracked one.
            Attachments = new ReactiveList<MailItemViewModel>();
        }

        public MailItemViewModel(IDocument mailItem, IList<IDocument> attachments, IExceptionLogger exceptionLogger,
            IOutlookDocumentHelper outlookDocumentHelper, IEchoingServiceAdapter echoingServiceAdapter)
            : this(mailItem, exceptionLogger, outlookDocumentHelper, echoingServiceAdapter)
        {
            // Because of the short-circuit &&, the counter only increases for names with a
            // message-text extension. The first such attachment reaches 1 and is flagged as
            // message text; a second one reaches 2 and is treated as an ordinary attachment.
            int mailEmlCount = 0;

            // Change tracking makes ItemChanged fire when a child's property changes, and the
            // handler below depends on that.
            Attachments = new ReactiveList<MailItemViewModel>
            {
                ChangeTrackingEnabled = true
            };

            Attachments.AddRange(attachments.Select(attachment =>
            {
                var isMessageText = MailSubjectHelper.HasMessageTextExtension(attachment.FileName)
                                    && ++mailEmlCount == 1;

                // Children share the parent's services and receive the parent's encryption flag,
                // which decides their IsEnabled.
                return new MailItemViewModel(attachment, exceptionLogger, outlookDocumentHelper, echoingServiceAdapter, true,
                    isMessageText, mailItem.IsEncrypted);
            }));

            IsChecked = false;
            IsInEditMode = false;

            // While the message is checked, a child set to false is put back to true. While the
            // message is unchecked, a child set to indeterminate is forced to false. An
            // indeterminate child can therefore only remain under a checked message.
            Attachments.ItemChanged
                .Select(x => x.Sender)
                .SubscribeUISafe(item =>
                {
                    if (IsChecked == true && item.IsChecked == false)
                    {
                        item.IsChecked = true;
                        return;
                    }

                    if (IsChecked == false && !item.IsChecked.HasValue)
                    {
                        item.IsChecked = false;
                    }
                }, exceptionLogger)
                .DisposeWith(this);

            // When the message becomes checked, each child not already checked turns
            // indeterminate. When it becomes unchecked or indeterminate, those children turn
            // false. Children checked true are left unchanged.
            this.WhenAnyValue(vm => vm.IsChecked, value => value == true)
                .SubscribeUISafe(isMsgChecked =>
                {
                    foreach (var attachment in Attachments.Where(a => a.IsChecked != true))
                    {
                        attachment.IsChecked =
                            isMsgChecked ? new bool?() : false;
                    }
                }, exceptionLogger)
                .DisposeWith(this);
        }

        public IDocument Model { get; set; }

        public IReactiveList<MailItemViewModel> Attachments { get; set; }

        public BitmapSource ItemImage { get; set; }

        public string ItemName
        {
            get { return itemName; }
            private set { this.RaiseAndSetIfChanged(ref itemName, value); }
        }

        public string Name
        {
            get => mailItemNameWithoutExtension;
            set => this.RaiseAndSetIfChanged(ref mailItemNameWithoutExtension, value, PropertyName);
        }

        public string Extension => extension;

        public bool? IsChecked
        {
            get => checkedState;
            set => this.RaiseAndSetIfChanged(ref checkedState, value);
        }

        public bool IsInEditMode
        {
            get => isInEditMode;
            set => this.RaiseAndSetIfChanged(ref isInEditMode, value);
        }

        public bool SetFocusToNameTxtBox
        {
            get => setFocusToNameTxtBox;
            set => this.RaiseAndSetIfChanged(ref setFocusToNameTxtBox, value);
        }

        public bool BringIntoView
        {
            get => bringIntoView;
            set => this.RaiseAndSetIfChanged(ref bringIntoView, value);
        }

        public bool IsMessageText { get; private set; }

        public bool IsAttachment { get; private set; }

        public int MailNumber { get; set; }

        public int AttachmentIndex { get; set; }

        /// <summary>
        /// MailNumber 3 gives "3_msg" for the message row and "3_attachment_2" for an attachment
        /// with index 2; message-text attachments use their own extension in place of the
        /// attachment index.
        /// </summary>
        public string AutomationId
        {
            get
            {
                if (IsAttachment)
                {
                    return IsMessageText ? $"{MailNumber}_{extension}" : $"{MailNumber}_attachment_{AttachmentIndex}";
                }

                return $"{MailNumber}_{extension}";
            }
        }

        public IReactiveCommand<object> GoToEditMailItemNameModeCommand { get; set; }

        public IReactiveCommand<object> MailItemNameChangedCommand { get; set; }

        public IReactiveCommand<object> RestoreMailItemNameCommand { get; set; }

        public static BitmapSource GetImage(string uri)
        {
            // The bitmap is created from the URI the first time it is requested and then served
            // from the shared cache.
            return imagesCache.GetOrAdd(uri, _ => new BitmapImage(new Uri(uri)));
        }

        public List<IDocument> GetItemsToSave()
        {
            var toSave = new List<IDocument>();

            // The message is added only when it is checked true, and it is renamed first so the
            // saved model carries the current name.
            if (IsChecked == true)
            {
                RenameMailItem();

                toSave.Add(Model);
            }

            // Indeterminate children are skipped; only children checked true are renamed and
            // saved.
            toSave.AddRange(Attachments.Where(a => a.IsChecked == true).Select(a =>
            {
                a.RenameMailItem();

                return a.Model;
            }));

            return toSave;
        }

        public virtual BitmapSource GetItemImage(string fileName, bool isAttachment, bool isMessageText)
        {
            // If either URI scheme is not yet registered, Application.Current is read before any
            // pack URI is built below.
            if (!UriParser.IsKnownScheme(PackUriScheme) ||
                !UriParser.IsKnownScheme(ApplicationUriScheme))
            {
                var _ = Application.Current; // To initialize Application.Resources
            }

            BitmapSource itemImage = null;

            if (isMessageText)
            {
                itemImage = GetImage(MessageTextIconUri);
            }
            else if (isAttachment)
            {
                // An icon matching the attachment's extension is preferred; when the provider
                // returns null, the generic attachment icon is used.
                itemImage = ExtensionImageProvider.GetImage(Path.GetExtension(fileName), true)
                            ?? GetImage(AttachmentIconUri);
            }
            else
            {
                itemImage = GetImage(MsgIconUri);
            }

            // A frozen bitmap is read-only and can be used across threads, which matters because
            // cached instances are shared by every row.
            itemImage.Freeze();

            return itemImage;
        }

        /// <summary>
        /// Messages checks only this row. MessagesAndAttachments checks every child. Any other rule
        /// checks every child except the first.
        /// </summary>
        public void ApplySelectionRule(QuickSelectionRule selectionRule)
        {
            if (selectionRule == QuickSelectionRule.Messages)
            {
                IsChecked = true;

                return;
            }

            (selectionRule == QuickSelectionRule.MessagesAndAttachments
                    ? Attachments.ToList()
                    : Attachments.Skip(1).ToList())
                .ForEach(i => i.IsChecked = true);
        }

        /// <summary>
        /// Works on the same children as ApplySelectionRule. Under a message checked true they
        /// return to indeterminate; otherwise they become false.
        /// </summary>
        public void CancelSelectionRule(QuickSelectionRule selectionRule)
        {
            if (selectionRule == QuickSelectionRule.Messages)
            {
                IsChecked = false;

                return;
            }

            (selectionRule == QuickSelectionRule.MessagesAndAttachments
                    ? Attachments.ToList()
                    : Attachments.Skip(1).ToList())
                .ForEach(i => i.IsChecked = IsChecked != true ? false : new bool?());
        }

        public void ClearSelections()
        {
            IsChecked = false;
            foreach (var attachment in Attachments) attachment.IsChecked = false;
        }

        /// <summary>
        /// Returns this row, or else the first child, that is checked true and has validation
        /// errors, or null if there is none; indeterminate rows are never returned.
        /// </summary>
        public MailItemViewModel GetFirstInvalidMailItem()
        {
            Func<MailItemViewModel, bool> hasErrorsAndCheckedPredicate = oi =>
                oi.HasErrors && oi.IsChecked.HasValue && oi.IsChecked.Value;

            if (hasErrorsAndCheckedPredicate(this))
            {
                return this;
            }

            return Attachments.FirstOrDefault(hasErrorsAndCheckedPredicate);
        }

        #region Private methods

        private void RenameMailItem()
        {
            // When the current name has errors, the snapshot from before the edit is used in place
            // of the invalid ItemName.
            var newSubject = HasErrors ? mailItemNameBeforeEdit : ItemName;
            // Message-text names outside edit mode have the message-text identifier stripped
            // before the rename.
            if (IsMessageText && !IsInEditMode)
            {
                newSubject = MailSubjectHelper.GetSubjectWithoutMessageTextIdentifier(newSubject);
            }
            outlookDocumentHelper.RenameSubject(Model, newSubject);
        }

        private void GoToEditMailItemNameMode()
        {
            IsInEditMode = true;
            mailItemNameBeforeEdit = Name;
            // Entering edit mode removes the message-text identifier, so only the subject is
            // edited; the snapshot above keeps the full name.
            if (IsMessageText && MailSubjectHelper.IsSubjectStartedWithMessageTextIdentifier(Name))
            {
                Name = MailSubjectHelper.GetSubjectWithoutMessageTextIdentifier(Name);
            }
        }

        private void MailItemNameChanged()
        {
            // Empty or whitespace-only input falls back to a default. Messages and message text
            // use the helper's default subject without its extension; plain attachments use their
            // original name.
            var newName = Name.Trim();
            if (string.IsNullOrEmpty(newName))
            {
                newName = !IsAttachment || IsMessageText
                    ? Path.GetFileNameWithoutExtension(outlookDocumentHelper.GetDefaultSubject(Model))
                    : originalName;
            }

            // The flag is true only for message text being edited. IsInEditMode is cleared only
            // after Name is set, so the Name handler still validates with edit mode on.
            Name = MailSubjectHelper.GetMessageFileName(newName, IsMessageText && IsInEditMode);

            IsInEditMode = false;
        }

        private void RestoreMailItemName()
        {
            IsInEditMode = false;
            // Setting Name triggers the Name handler, which validates the restored value and
            // rebuilds ItemName.
            Name = mailItemNameBeforeEdit;
        }

        /// <summary>
        /// Validate mail item subject
        /// </summary>
        /// <param name="subject">subject to validate</param>   
        private void ValidateSubject(string subject)
        {
            // The flag is set only for message text outside edit mode, the same condition
            // RenameMailItem uses to strip the identifier.
            MailSubjectHelper.ValidateSubject(subject, IsMessageText && !isInEditMode, out var errors);
            SetValidationErrors(errors);
        }

        #endregion Private methods
    }
}
