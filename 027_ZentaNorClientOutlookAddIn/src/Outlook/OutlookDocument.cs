/*
 * Wraps an Outlook COM item as a document that can be saved as a .msg. The constructor reads the
 * entry id, subject, date and sender once and derives the file name from them. Recipient info is
 * built up front for MailItem items only, while extended message info is built on first access and
 * cached. SaveAs and Delete call the COM item late-bound. Dispose releases the COM object and
 * clears the field, which stops the lazy extended info from being built after that.
 */
using System;
using System.IO;
using Microsoft.Office.Interop.Outlook;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.OutlookAddIn.Helpers;
using ZentaNor.Client.OutlookAddIn.Interfaces;
using ZentaNor.Client.OutlookAddIn.Properties;
using ZentaNor.EmailManagement.OutlookUtilities;

namespace ZentaNor.Client.OutlookAddIn
{
    /// <summary>
    /// An Outlook item (an e-mail, a meeting request, an appointment...) as a document to save to ZentaNor: a .msg named after
    /// its subject, with the e-mail's metadata (written from its callers in ThisAddIn and OutlookAddIn, and in the shape of
    /// RdoMailEncryptedDocument, its encrypted-mail sibling).
    /// </summary>
    public class OutlookDocument : BaseDocument, IOutlookDocumentForSaving, IRenamableOutlookDocument
    {
        /// <summary>
        /// Appended by both GetNormalizedSubject and RenameSubject, so every name these two build
        /// ends in .msg, matching DocumentFormat.
        /// </summary>
        private const string MessageExtension = "msg";

        private readonly IMarshalWrapper marshalWrapper;
        private readonly IOutlookDataHelper outlookDataHelper;
        private readonly IEmailHelper emailHelper;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IOutlookUtilities outlookUtilities;
        /// <summary>
        /// Read once in the constructor; a null or empty value makes
        /// WasMessagePreviouslySavedToOutlook return false.
        /// </summary>
        private readonly string entryId;

        /// <summary>
        /// Cleared by Dispose after ReleaseComObject, which the ExtendedOutlookMessageInfo getter
        /// checks before building anything.
        /// </summary>
        private object outlookItem;
        private string fileName;
        /// <summary>
        /// Stays null until ExtendedOutlookMessageInfo first succeeds in building it; it is cached
        /// from then on.
        /// </summary>
        private ExtendedOutlookMessageInfo extendedOutlookMessageInfo;

        public OutlookDocument(object item,
            IMarshalWrapper marshalWrapper,
            IOutlookDataHelper outlookDataHelper,
            IEmailHelper emailHelper,
            IExceptionLogger exceptionLogger,
            IEmailAddressValidationHelper emailAddressValidationHelper,
            IOutlookUtilities outlookUtilities = null)
        {
            outlookItem = item;
            this.marshalWrapper = marshalWrapper;
            this.outlookDataHelper = outlookDataHelper;
            this.emailHelper = emailHelper;
            this.exceptionLogger = exceptionLogger;
            this.outlookUtilities = outlookUtilities;

            // Only MailItem items count as messages; duplication checking, recipient info,
            // extended info and EmailMetadata all depend on this flag.
            RepresentMessageItem = IsMessageItem(item);
            RepresentOutlookObject = true;
            CheckDuplication = RepresentMessageItem;
            entryId = emailHelper.GetEntryId(item);

            Subject = item.GetSubject();
            DateTime? sentOnOrCreationDate = item.GetSentOnOrCreationDate();
            // SpecifyKind only relabels the value as Local without shifting the clock time; a null
            // date stays null.
            SentOnOrCreationDate = sentOnOrCreationDate.HasValue ? DateTime.SpecifyKind(sentOnOrCreationDate.Value, DateTimeKind.Local) : (DateTime?)null;
            CreatetionDate = SentOnOrCreationDate;
            SenderName = GetSenderName(item);
            // Must come after Subject, SentOnOrCreationDate and SenderName are set, because
            // GetNormalizedSubject reads all three.
            fileName = GetNormalizedSubject();

            // Null for non-mail items, which is why EmailMetadata reads it with ?. .
            OutlookMessageRecipientsInfo = RepresentMessageItem
                ? new OutlookMessageRecipientsInfo(item, marshalWrapper, outlookDataHelper, emailAddressValidationHelper)
                : null;
        }

        /// <summary>Whether the item is an e-mail (the items whose recipients suggest the locations to save to).</summary>
        public static bool IsMessageItem(object item)
        {
            return item is MailItem;
        }

        public override bool IsNew => true;

        /// <summary>
        /// The setter discards whatever it is given, so IsReadOnly always reads false.
        /// </summary>
        public override bool IsReadOnly { get => false; protected set { } }

        public override bool HasChanges { get; set; }

        public override string FileName { get => fileName; protected set => fileName = value; }

        public override bool HasContentProtection => false;

        /// <summary>Whether the save looks for the e-mail among those already filed at the location first.</summary>
        public bool CheckDuplication { get; set; }

        public string Subject { get; }

        public string SenderName { get; }

        public DateTime? SentOnOrCreationDate { get; }

        public string DocumentIdentifier => entryId;

        public bool RepresentMessageItem { get; }

        public bool RepresentOutlookObject { get; }

        public DocumentTypeFilterItem DocumentFormat => new DocumentTypeFilterItem
        {
            Extension = MessageExtension,
            SaveAsType = (int)OlSaveAsType.olMSGUnicode
        };

        public DateTime? CreatetionDate { get; }

        public OutlookMessageRecipientsInfo OutlookMessageRecipientsInfo { get; }

        public ExtendedOutlookMessageInfo ExtendedOutlookMessageInfo
        {
            get
            {
                // Extended info is built only for a message item that was given outlookUtilities
                // (the constructor defaults it to null) and has not been disposed. Otherwise the
                // getter returns null, and because the field stays null, the next access tries
                // again.
                if (extendedOutlookMessageInfo == null && RepresentMessageItem && outlookUtilities != null && outlookItem != null)
                {
                    extendedOutlookMessageInfo = new ExtendedOutlookMessageInfo(outlookItem, outlookUtilities, marshalWrapper);
                }

                return extendedOutlookMessageInfo;
            }
        }

        /// <summary>
        /// A new EmailMetadata is built on every access, and attachments are fetched again through
        /// emailHelper each time; non-message items get null.
        /// </summary>
        public EmailMetadata EmailMetadata => RepresentMessageItem
            ? new EmailMetadata
            {
                Attachments = emailHelper.GetAttachments(outlookItem, IsEncrypted),
                Subject = Subject,
                From = OutlookMessageRecipientsInfo?.From,
                ToRecipients = OutlookMessageRecipientsInfo?.To,
                CcRecipients = OutlookMessageRecipientsInfo?.CC,
                EmailId = ExtendedOutlookMessageInfo?.MessageID,
                ConversationId = ExtendedOutlookMessageInfo?.ConversationId,
                EmlConversationId = ExtendedOutlookMessageInfo?.EmlConversationId
            }
            : null;

        public object OutlookItem => outlookItem;

        public override void Save()
        {
            emailHelper.SaveMessageItem(outlookItem);
        }

        /// <summary>Writes the item to <paramref name="fileName"/> in the format asked (its DocumentFormat, a .msg).</summary>
        public override void SaveAs(string fileName, DocumentTypeFilterItem fileFormat, BookmarksType? bookmarksType)
        {
            ((dynamic)outlookItem).SaveAs(fileName, (OlSaveAsType)fileFormat.SaveAsType);
        }

        public override void Activate()
        {
        }

        public override void SetStamp(StampInfo stampInfo)
        {
        }

        public override void Close()
        {
        }

        public override void ReopenDocumentIfExported(string fileName, DocumentTypeFilterItem fileFormat)
        {
        }

        public void CacheNativeOutlookObject()
        {
        }

        public void ClearCachedNativeOutlookObject()
        {
        }

        /// <summary>
        /// Bound at run time, so the call works on any Outlook item type without a cast.
        /// </summary>
        public void Delete()
        {
            ((dynamic)outlookItem).Delete();
        }

        public object GetMessageObject()
        {
            return outlookItem;
        }

        /// <summary>Whether the item is stored in Outlook (a draft never saved has no entry id yet).</summary>
        public bool WasMessagePreviouslySavedToOutlook()
        {
            // Decided by the entry id captured at construction; saving the item later does not
            // change this result.
            return !string.IsNullOrEmpty(entryId);
        }

        public string GetDefaultSubject() => GetNormalizedSubject();

        /// <summary>
        /// Uses the subject as given, without the normalizing or cropping that GetNormalizedSubject
        /// applies; for example "Q3 report" becomes "Q3 report.msg".
        /// </summary>
        public void RenameSubject(string subject) => fileName = $"{subject}.{MessageExtension}";

        public void Dispose()
        {
            // The field is cleared after release, so the ExtendedOutlookMessageInfo getter will
            // not build from the released object.
            marshalWrapper.ReleaseComObject(outlookItem);
            outlookItem = null;
        }

        private string GetNormalizedSubject()
        {
            // When the normalized subject is blank, the name is built from the sender text plus a
            // sent-on part, and that part stays empty when the date is null or DateTime.MinValue.
            // GetFileNameWithoutExtension strips any extension the format string adds. The result
            // is cropped and then gets .msg, so an item with no subject and no date is named from
            // SenderName alone.
            string subject = FileNameNormalization.Normalize(Subject);
            if (string.IsNullOrWhiteSpace(subject))
            {
                string sentOn = SentOnOrCreationDate is { } date && date > DateTime.MinValue
                    ? FileNameNormalization.Normalize(string.Format(Resources.MessageSentOnFormatString, date.ToString("g")), "_")
                    : string.Empty;
                subject = Path.GetFileNameWithoutExtension(string.Format(Resources.MessageFileNameFormatString, SenderName + sentOn));
            }

            return $"{FileNameNormalization.CropIfExceedMaximumLength(subject)}.{MessageExtension}";
        }

        private string GetSenderName(object item)
        {
            try
            {
                // Falls back to SenderEmailAddress only when SenderName is null, not when it is
                // empty. Non-mail items give null, which leads to an empty string.
                string senderName = (item as MailItem)?.SenderName ?? (item as MailItem)?.SenderEmailAddress;
                return string.IsNullOrWhiteSpace(senderName)
                    ? string.Empty
                    : string.Format(Resources.MessageSenderFormatString, FileNameNormalization.Normalize(senderName));
            }
            catch (System.Exception ex)
            {
                // COM errors while reading the sender are logged and produce an empty name, so
                // they never stop the constructor.
                exceptionLogger.Log(ex);
                return string.Empty;
            }
        }
    }
}
