/*
 * Wraps one attachment as a document, either a file dropped as clipboard-style data or an Outlook
 * Attachment object. Both public constructors run the private one, then set the file name and pass
 * FillEmailData a delegate that writes the attachment to a path. The email helper uses that
 * delegate to try to open the attachment as a mail item. If that succeeds, recipients,
 * attachments, subject and date are read from it and exposed through EmailMetadata. Most document
 * lifecycle members do nothing. SaveAs writes the raw attachment, and Dispose releases the stream
 * and COM objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.OutlookAddIn.Helpers;
using ZentaNor.Client.OutlookAddIn.Interfaces;
using ZentaNor.Client.Presentation.Tools;
using Attachment = Microsoft.Office.Interop.Outlook.Attachment;

namespace ZentaNor.Client.OutlookAddIn
{
    public class OutlookAttachmentDocument : BaseDocument, IOutlookDocumentForSaving, IRenamableOutlookDocument
    {
        /// <summary>
        /// A new GUID is made per instance, so two wrappers of the same attachment get different
        /// identifiers.
        /// </summary>
        private readonly string documentIdentifier;
        /// <summary>
        /// Set only by the drop constructor. It stays null for instances built from an Attachment.
        /// </summary>
        private readonly MemoryStream fileContent;
        /// <summary>
        /// Null for dropped data. SaveAs checks this field to choose how to write the file.
        /// </summary>
        private readonly Attachment representedAttachmentObject;
        private readonly IEmailHelper emailHelper;
        private readonly IMarshalWrapper marshalWrapper;
        private readonly IOutlookDataHelper outlookDataHelper;
        private readonly IEmailAddressValidationHelper emailAddressValidationHelper;

        private string fileName;
        /// <summary>
        /// Stays null when the helper cannot extract a mail item. EmailMetadata and
        /// RepresentOutlookObject depend on it.
        /// </summary>
        private object outlookMailItem;
        private string subject;
        private List<AttachmentInfo> attachments;

        private OutlookAttachmentDocument(
            IEmailHelper emailHelper,
            IMarshalWrapper marshalWrapper,
            IOutlookDataHelper outlookDataHelper,
            IEmailAddressValidationHelper emailAddressValidationHelper)
        {
            this.emailHelper = emailHelper;
            this.marshalWrapper = marshalWrapper;
            this.outlookDataHelper = outlookDataHelper;
            this.emailAddressValidationHelper = emailAddressValidationHelper;

            documentIdentifier = Guid.NewGuid().ToString();
        }

        public OutlookAttachmentDocument(
            IEmailHelper emailHelper, 
            IMarshalWrapper marshalWrapper,
            IOutlookDataHelper outlookDataHelper,
            IEmailAddressValidationHelper emailAddressValidationHelper,
            IDataObject dataObject) : 
            this(emailHelper, marshalWrapper, outlookDataHelper, emailAddressValidationHelper)
        {
            // Only the first dropped file is used. FirstOrDefault yields null when no names are
            // present.
            fileName = FilesDropDataReader.GetFileNames(dataObject).FirstOrDefault();
            // Index 0 matches the first name taken above.
            fileContent = FilesDropDataReader.GetSingleFileContent(dataObject, 0);
            
            // The lambda's fileName is its own parameter, the path chosen by the email helper, not
            // the field.
            FillEmailData(fileName => SaveDocumentContentToFile(fileName));
        }

        public OutlookAttachmentDocument(
            IEmailHelper emailHelper,
            IMarshalWrapper marshalWrapper,
            IOutlookDataHelper outlookDataHelper,
            IEmailAddressValidationHelper emailAddressValidationHelper,
            Attachment attachment) : 
            this(emailHelper, marshalWrapper, outlookDataHelper, emailAddressValidationHelper)
        {
            fileName = attachment.FileName;
            representedAttachmentObject = attachment;
            
            FillEmailData(fileName => attachment.SaveAsFile(fileName));
        }

        private void FillEmailData(Action<string> saveToFileAction)
        {
            // Receives the current file name and the save delegate. A null result means the
            // attachment is not treated as a mail item, and every field set below stays unset.
            outlookMailItem = emailHelper.ExtractMailObjectFromAttachment(fileName, saveToFileAction);

            if (outlookMailItem != null)
            {
                RepresentOutlookObject = true;
                OutlookMessageRecipientsInfo = new OutlookMessageRecipientsInfo(outlookMailItem, marshalWrapper, outlookDataHelper, emailAddressValidationHelper);
                
                attachments = emailHelper.GetAttachments(outlookMailItem, IsEncrypted);
                subject = outlookMailItem.GetSubject();
                if (outlookMailItem is { } item )
                {
                    // If neither a sent-on nor a creation date is available, CreatetionDate stays
                    // null.
                    var mailDate = item.GetSentOnOrCreationDate();
                    if (mailDate.HasValue)
                    {
                        // SpecifyKind relabels the value without converting it. For example, 10:00
                        // Unspecified becomes 10:00 Local.
                        CreatetionDate = DateTime.SpecifyKind(mailDate.Value, DateTimeKind.Local);
                    }
                }
            }
        }

        #region -- IDocument implementation --

        public override bool IsNew { get { return true; } }

        /// <summary>
        /// The getter always returns false, and any attempt to set the value throws
        /// InvalidOperationException.
        /// </summary>
        public override bool IsReadOnly { get { return false; } protected set { throw new InvalidOperationException(); } }
        public override bool HasChanges { get; set; }

        /// <summary>
        /// The protected setter and RenameSubject both write the same field.
        /// </summary>
        public override string FileName { get { return fileName; } protected set { fileName = value; } }

        public override bool HasContentProtection { get { return false; } }

        #endregion

        public string DocumentIdentifier
        {
            get { return documentIdentifier; }
        }

        public bool RepresentMessageItem { get; private set; }

        public bool RepresentOutlookObject { get; private set; }

        /// <summary>
        /// Built fresh on each read from the current FileName, so a rename changes the reported
        /// extension.
        /// </summary>
        public DocumentTypeFilterItem DocumentFormat
        {
            get
            {
                return new DocumentTypeFilterItem()
                {
                    Extension = FileNameNormalization.GetFileExtensionWithoutDot(FileName)
                };
            }
        }

        public DateTime? CreatetionDate { get; private set; }

        public OutlookMessageRecipientsInfo OutlookMessageRecipientsInfo { get; private set; }

        /// <summary>
        /// Returns null for non-mail attachments. Otherwise it builds a new object on each call,
        /// and the sender and recipient fields are null when no recipients info was created.
        /// </summary>
        public EmailMetadata EmailMetadata
        {
            get
            {
                if (outlookMailItem == null)
                {
                    return null;
                }

                return new EmailMetadata
                {
                    Attachments = attachments,
                    Subject = subject,
                    From = OutlookMessageRecipientsInfo?.From,
                    ToRecipients = OutlookMessageRecipientsInfo?.To,
                    CcRecipients = OutlookMessageRecipientsInfo?.CC
                };
            }
        }
        
        public object OutlookItem => outlookMailItem;

        public override void Activate()
        {
        }

        public void CacheNativeOutlookObject()
        {
        }

        public void ClearCachedNativeOutlookObject()
        {
        }

        public void Delete()
        {
        }

        public override void Close()
        {
        }

        public override void Save()
        {
        }
        
        public object GetMessageObject()
        {
            return outlookMailItem;
        }
        
        public bool WasMessagePreviouslySavedToOutlook()
        {
            return false;
        }

        public override void SetStamp(StampInfo stampInfo)
        {
        }

        /// <summary>
        /// The format and bookmark arguments are ignored, and the attachment bytes are written
        /// unchanged. Only one of the two sources is ever set, as decided by the constructor used.
        /// </summary>
        public override void SaveAs(string fileName, DocumentTypeFilterItem fileFormat, BookmarksType? bookmarksType)
        {
            if (representedAttachmentObject != null)
            {
                representedAttachmentObject.SaveAsFile(fileName);
            }
            else
            {
                SaveDocumentContentToFile(fileName);
            }
        }

        public override void ReopenDocumentIfExported(string fileName, DocumentTypeFilterItem fileFormat)
        {
        }

        /// <summary>
        /// The content stream is disposed only if it exists. Then both COM references go to the
        /// marshal wrapper, either of which may be null depending on the constructor and on whether
        /// a mail item was extracted.
        /// </summary>
        public void Dispose()
        {
            fileContent?.Dispose();
            marshalWrapper.ReleaseComObject(representedAttachmentObject);
            marshalWrapper.ReleaseComObject(outlookMailItem);
        }

        /// <summary>
        /// The current file name serves as the default subject.
        /// </summary>
        public string GetDefaultSubject() => fileName;

        /// <summary>
        /// Renaming replaces the file name, which also changes FileName, DocumentFormat and later
        /// default subjects.
        /// </summary>
        public void RenameSubject(string subject) => fileName = subject;

        /// <summary>
        /// FileMode.Create overwrites an existing file. MemoryStream.WriteTo writes the whole
        /// buffer regardless of the stream's Position.
        /// </summary>
        private void SaveDocumentContentToFile(string fileName)
        {
            using (var fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                fileContent.WriteTo(fileStream);
            }
        }
    }
}
