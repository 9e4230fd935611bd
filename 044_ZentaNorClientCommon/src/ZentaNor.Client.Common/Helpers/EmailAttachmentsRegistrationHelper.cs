/*
 * Stores and reads, per attachment name, a JSON list of document metadata kept in one named MAPI
 * string property on an Outlook mail, appointment, meeting, report or sharing item. Both
 * registration overloads go through one read-modify-write routine: read the property, deserialize
 * it, let a callback change the list, then serialize and write the whole list back. Clearing
 * removes an attachment's entry only once no attachment with that display name is left on the
 * item, and lookup returns that entry's document list. Every public operation collects the COM
 * objects it obtains and releases them in a finally block, and it logs exceptions rather than
 * rethrowing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using Newtonsoft.Json;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace ZentaNor.Client.Common.Helpers
{
    public class EmailAttachmentsRegistrationHelper : IEmailAttachmentsRegistrationHelper
    {
        /// <summary>
        /// Schema name used for every GetProperty and SetProperty call in this class. Data already
        /// written under one name is not seen under another.
        /// </summary>
        public const string NdAttachmentsInfoMapiProperty = "http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/NdAttachmentsInfo";
        /// <summary>
        /// Receives each exception caught here, passed with the flag true.
        /// </summary>
        private readonly IExceptionLogger exceptionLogger;
        /// <summary>
        /// Releases the COM objects that each public operation collects in its marshaledItems list.
        /// </summary>
        private readonly IMarshalWrapper marshalWrapper;

        public EmailAttachmentsRegistrationHelper(IExceptionLogger exceptionLogger, IMarshalWrapper marshalWrapper)
        {
            this.exceptionLogger = exceptionLogger;
            this.marshalWrapper = marshalWrapper;
        }

        /// <summary>
        /// A null metadata argument returns without touching the item. Otherwise one entry is
        /// merged in and the property is rewritten once.
        /// </summary>
        public void RegisterNdDocumentData(
            object mailItem,
            string attachmentName,
            EmailNdAttachmentMetaData emailNdAttachmentMetaData)
        {
            if (emailNdAttachmentMetaData == null)
            {
                return;
            }

            ExecuteUpdateMetaDataOperation(mailItem, ndAttachmentsInfo =>
            {
                UpdateOrAddDocumentMetaDataForAttachment(ndAttachmentsInfo, attachmentName,
                    emailNdAttachmentMetaData);
            });
        }

        /// <summary>
        /// A null or empty list returns early. All entries are merged into the same deserialized
        /// list, so the property is written only once. When two entries share a DocumentId, the
        /// first is added. The second only fills in location fields, and only if the first had a
        /// blank LocationId.
        /// </summary>
        public void RegisterNdDocumentData(
            object mailItem,
            string attachmentName,
            List<EmailNdAttachmentMetaData> emailNdAttachmentDocumentsMetaData)
        {
            if (emailNdAttachmentDocumentsMetaData?.Any() != true)
            {
                return;
            }

            ExecuteUpdateMetaDataOperation(mailItem, ndAttachmentsInfo =>
            {
                foreach (var emailNdAttachmentMetaData in emailNdAttachmentDocumentsMetaData)
                {
                    UpdateOrAddDocumentMetaDataForAttachment(ndAttachmentsInfo, attachmentName,
                        emailNdAttachmentMetaData);
                }
            });
        }

        /// <summary>
        /// Removes the stored metadata for an attachment name, but only when the item no longer
        /// carries an attachment with that display name.
        /// </summary>
        public void ClearNdDocumentData(object mailItem, string attachmentName)
        {
            List<object> marshaledItems = new List<object>();
            try
            {
                Outlook.Attachments attachments = GetAttachmentsCollection(mailItem);
                marshaledItems.Add(attachments);

                // Display names are compared ordinally and ignoring case, the same rule used for
                // the stored AttachmentName.
                int count = attachments.OfType<Outlook.Attachment>()
                    .Count(i => string.Equals(i.DisplayName, attachmentName, StringComparison.OrdinalIgnoreCase));

                // A nonzero count means the attachment is still present, so its metadata is kept
                // and nothing is written.
                if (count == 0)
                {
                    Outlook.PropertyAccessor mailPropertyAccessor = GetItemPropertyAccessor(mailItem);
                    marshaledItems.Add(mailPropertyAccessor);

                    // A missing, non-string or blank property value leaves nothing to clear, so
                    // the property is not rewritten.
                    if (GetMapiPropertySafe(mailPropertyAccessor, NdAttachmentsInfoMapiProperty) is string
                        ndAttachmentsInfoString &&
                        !string.IsNullOrWhiteSpace(ndAttachmentsInfoString))
                    {
                        var ndAttachmentsInfo = DeserializeStringToAttachmentsInfo(ndAttachmentsInfoString);
                        // Removes every entry with that name, not just the first.
                        ndAttachmentsInfo?.RemoveAll(i => string.Equals(i.AttachmentName, attachmentName,
                            StringComparison.OrdinalIgnoreCase));

                        // The list is written back even when the removal leaves it empty.
                        mailPropertyAccessor.SetProperty(
                            NdAttachmentsInfoMapiProperty,
                            JsonConvert.SerializeObject(ndAttachmentsInfo));
                    }
                }
            }
            catch (Exception e)
            {
                exceptionLogger.Log(e, true);
            }
            finally
            {
                marshalWrapper.ReleaseComObjects(marshaledItems);
            }
        }

        /// <summary>
        /// Returns the document list of the first entry whose name matches, ignoring case. It
        /// returns null when the property is missing, blank or unparsable, when no entry matches,
        /// or when any exception is caught. The list is freshly deserialized, so changing it does
        /// not change the item.
        /// </summary>
        public List<EmailNdAttachmentMetaData> GetNdAttachmentMetaData(object mailItem, string attachmentName)
        {
            List<object> marshaledItems = new List<object>();
            try
            {
                Outlook.PropertyAccessor mailPropertyAccessor = GetItemPropertyAccessor(mailItem);
                marshaledItems.Add(mailPropertyAccessor);
                if (GetMapiPropertySafe(mailPropertyAccessor, NdAttachmentsInfoMapiProperty) is string
                    ndAttachmentsInfoString &&
                    !string.IsNullOrWhiteSpace(ndAttachmentsInfoString))
                {
                    var ndAttachmentsInfo = DeserializeStringToAttachmentsInfo(ndAttachmentsInfoString);
                    return ndAttachmentsInfo?.FirstOrDefault(i => string.Equals(i.AttachmentName,
                        attachmentName, StringComparison.OrdinalIgnoreCase))?.NdDocumentsInfo;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                exceptionLogger.Log(e, true);
                return null;
            }
            finally
            {
                marshalWrapper.ReleaseComObjects(marshaledItems);
            }
        }

        /// <summary>
        /// Finds or creates the attachment entry, then matches the document by DocumentId, ignoring
        /// case. An unknown document is appended as the passed object itself. A known document only
        /// has its three location fields filled, and only while its LocationId is blank. For
        /// example, a stored "D1" with an empty LocationId takes "L5" from the first call, and a
        /// later call carrying "L6" changes nothing.
        /// </summary>
        private void UpdateOrAddDocumentMetaDataForAttachment(
            List<EmailAttachmentToNdDocumentRelationInfo> ndAttachmentsInfo,
            string attachmentName,
            EmailNdAttachmentMetaData emailNdAttachmentMetaData)
        {
            var attachmentNdInfo = GetOrAddEmailAttachmentToNdDocumentRelationInfo(ndAttachmentsInfo,
                attachmentName);
            var ndDocumentInfo = attachmentNdInfo.NdDocumentsInfo.FirstOrDefault(i =>
                string.Equals(i.DocumentId, emailNdAttachmentMetaData.DocumentId, StringComparison.OrdinalIgnoreCase));

            if (ndDocumentInfo == null)
            {
                attachmentNdInfo.NdDocumentsInfo.Add(emailNdAttachmentMetaData);
            }
            else
            {
                if (string.IsNullOrWhiteSpace(ndDocumentInfo.LocationId))
                {
                    ndDocumentInfo.LocationId = emailNdAttachmentMetaData.LocationId;
                    ndDocumentInfo.LocationName = emailNdAttachmentMetaData.LocationName;
                    ndDocumentInfo.LocationContainerType = emailNdAttachmentMetaData.LocationContainerType;
                }
            }
        }

        /// <summary>
        /// Shared read-modify-write for the registration overloads. A missing or unparsable value
        /// starts from an empty list, so the first registration creates the property and corrupt
        /// JSON is overwritten. For an object that is not one of the five item types the accessor
        /// is null, so the write throws, is logged, and nothing is stored.
        /// </summary>
        private void ExecuteUpdateMetaDataOperation(object mailItem, Action<List<EmailAttachmentToNdDocumentRelationInfo>> updateMetaDataOperation)
        {
            List<object> marshaledItems = new List<object>();
            try
            {
                Outlook.PropertyAccessor mailPropertyAccessor = GetItemPropertyAccessor(mailItem);
                marshaledItems.Add(mailPropertyAccessor);
                string rawString = GetMapiPropertySafe(mailPropertyAccessor, NdAttachmentsInfoMapiProperty) as string;
                List<EmailAttachmentToNdDocumentRelationInfo> destinationToAttachmentsInfo = DeserializeStringToAttachmentsInfo(rawString) ??
                                                                                             new List<EmailAttachmentToNdDocumentRelationInfo>();

                // The callback must run before serialization, because it mutates this list in
                // place.
                updateMetaDataOperation(destinationToAttachmentsInfo);

                mailPropertyAccessor.SetProperty(NdAttachmentsInfoMapiProperty,
                    JsonConvert.SerializeObject(destinationToAttachmentsInfo));
            }
            catch (Exception e)
            {
                exceptionLogger.Log(e, true);
            }
            finally
            {
                marshalWrapper.ReleaseComObjects(marshaledItems);
            }
        }

        /// <summary>
        /// Matches on attachment name, ignoring case. A new entry is appended to the passed list so
        /// that the later serialization includes it.
        /// </summary>
        private EmailAttachmentToNdDocumentRelationInfo GetOrAddEmailAttachmentToNdDocumentRelationInfo(
            List<EmailAttachmentToNdDocumentRelationInfo> ndAttachmentsInfo,
            string attachmentName)
        {
            var attachmentNdInfo = ndAttachmentsInfo.FirstOrDefault(i =>
                string.Equals(i.AttachmentName, attachmentName, StringComparison.OrdinalIgnoreCase));

            if (attachmentNdInfo == null)
            {
                attachmentNdInfo = new EmailAttachmentToNdDocumentRelationInfo(attachmentName);
                ndAttachmentsInfo.Add(attachmentNdInfo);
            }

            return attachmentNdInfo;
        }

        /// <summary>
        /// Returns null both for blank input and for JSON that fails to parse, with the parse error
        /// logged. Callers therefore treat corrupt data the same as absent data.
        /// </summary>
        private List<EmailAttachmentToNdDocumentRelationInfo> DeserializeStringToAttachmentsInfo(string jsonString)
        {
            List<EmailAttachmentToNdDocumentRelationInfo> ndAttachmentsInfo = null;
                
            try
            {
                if (!string.IsNullOrWhiteSpace(jsonString))
                {
                    ndAttachmentsInfo =
                        JsonConvert.DeserializeObject<List<EmailAttachmentToNdDocumentRelationInfo>>(jsonString);
                }
            }
            catch (Exception e)
            {
                exceptionLogger.Log(e, true);
            }

            return ndAttachmentsInfo;
        }

        /// <summary>
        /// Takes the accessor from the first of the five item types the object casts to. Any other
        /// object, or null, yields null.
        /// </summary>
        private Outlook.PropertyAccessor GetItemPropertyAccessor(object mailItem)
        {
            return (mailItem as Outlook.MailItem)?.PropertyAccessor ??
                   (mailItem as Outlook.AppointmentItem)?.PropertyAccessor ??
                   (mailItem as Outlook.MeetingItem)?.PropertyAccessor ??
                   (mailItem as Outlook.ReportItem)?.PropertyAccessor ??
                   (mailItem as Outlook.SharingItem)?.PropertyAccessor;
        }

        /// <summary>
        /// Same type dispatch as GetItemPropertyAccessor, returning the item's attachment
        /// collection or null.
        /// </summary>
        private Outlook.Attachments GetAttachmentsCollection(object mailItem)
        {
            return (mailItem as Outlook.MailItem)?.Attachments ??
                   (mailItem as Outlook.AppointmentItem)?.Attachments ??
                   (mailItem as Outlook.MeetingItem)?.Attachments ??
                   (mailItem as Outlook.ReportItem)?.Attachments ??
                   (mailItem as Outlook.SharingItem)?.Attachments;
        }

        /// <summary>
        /// Turns a failed read, such as a property that was never set, into a logged null, which
        /// every caller treats as no stored data.
        /// </summary>
        private object GetMapiPropertySafe(Outlook.PropertyAccessor mailPropertyAccessor, string schemaName)
        {
            try
            {
                return mailPropertyAccessor.GetProperty(schemaName);
            }
            catch (Exception e)
            {
                exceptionLogger.Log(e, true);
                return null;
            }
        }
    }
}
