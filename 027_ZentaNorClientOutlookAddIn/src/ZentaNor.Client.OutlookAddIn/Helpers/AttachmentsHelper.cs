/*
 * Filters an Outlook item's attachments down to those that are not embedded in its body.
 * GetNotEmbeddedAttachments reads the attachment list and, for HTML mail, the HTML body once, then
 * asks IsEmbeddedAttachment about each attachment. That method tries a mail-item check, then an
 * appointment/meeting check, then a content-disposition check, and takes the first one that gives
 * an answer. Every check reads MAPI properties through the attachment's PropertyAccessor, whose
 * COM object is released, along with the attachment's parent, after each attachment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using O = Microsoft.Office.Interop.Outlook;

namespace ZentaNor.Client.OutlookAddIn.Helpers
{
    public static class AttachmentsHelper
    {
        /// <summary>
        /// Both item checks compare the attach-method property with this value; a match counts as
        /// inline.
        /// </summary>
        private const int AttachmentInlineFlag = 4;

        /// <summary>
        /// A null attachment collection gives an empty list. isEncrypted is passed unchanged to
        /// every per-attachment check.
        /// </summary>
        public static List<O.Attachment> GetNotEmbeddedAttachments(this object outlookItem, IExceptionLogger exceptionLogger, IMarshalWrapper marshalWrapper, bool isEncrypted = false)
        {
            try
            {
                var outlookAttachments = outlookItem.GetAttachments();
                if (outlookAttachments == null) 
                    return new List<O.Attachment>();

                // The body is read once here and reused for every attachment. For items that are
                // not HTML mail it is an empty string, and the body checks then fall back to
                // reading HTMLBody from the item themselves.
                var mailItemHTMLBody = outlookItem is O.MailItem mailItem && mailItem.BodyFormat == O.OlBodyFormat.olFormatHTML ? mailItem.HTMLBody : string.Empty;
                // OfType skips elements that are not Attachment objects. An attachment whose check
                // failed and was logged returns false, so it is kept.
                return outlookAttachments.OfType<O.Attachment>()
                                          .Where(attachment => !IsEmbeddedAttachment(attachment, exceptionLogger, marshalWrapper, isEncrypted, mailItemHTMLBody)).ToList();
            }
            catch (Exception e)
            {
                // Any failure, such as reading the body, makes the caller see no attachments at
                // all.
                exceptionLogger.Log(e);
                return new List<O.Attachment>();
            }
        }

        public static bool IsEmbeddedAttachment(this O.Attachment attachment,
                                                IExceptionLogger exceptionLogger,
                                                IMarshalWrapper marshalWrapper,
                                                bool isEncrypted = false,
                                                string mailHtmlBody = null)
        {
            // These are declared outside the try so the finally block can release them even when a
            // read fails before they are assigned.
            dynamic attachmentContainer = null;
            O.PropertyAccessor attachmentPropertyAccessor = null;
            try
            {
                if (attachment.Type == O.OlAttachmentType.olOLE)
                    return true;

                attachmentContainer = attachment.Parent;
                attachmentPropertyAccessor = attachment.PropertyAccessor;
                // A null result means "this check does not apply" and passes control to the next
                // check. Example: a sent mail attachment that is neither inline nor encrypted
                // gives null from both item checks, so only the disposition decides.
                return CheckMailAttachmentIsEmbedded(attachmentContainer, attachmentPropertyAccessor, isEncrypted, mailHtmlBody) ??
                       CheckAppointmentOrMeetingItemAttachmentIsEmbedded(attachmentContainer, attachmentPropertyAccessor, attachment.FileName, isEncrypted) ??
                       CheckAttachmentDisposition(attachmentPropertyAccessor);
            }
            catch (Exception e)
            {
                // A failed check is logged and treated as not embedded, so the attachment is kept.
                exceptionLogger.Log(e);
                return false;
            }
            finally
            {
                marshalWrapper.ReleaseComObject(attachmentContainer);
                marshalWrapper.ReleaseComObject(attachmentPropertyAccessor);
            }
        }
        
        private static bool? CheckMailAttachmentIsEmbedded(dynamic attachmentContainer,
                                                           O.PropertyAccessor attachmentPropertyAccessor,
                                                           bool isEncrypted,
                                                           string mailHtmlBody)
        {
            // This is null for appointments, meetings and other containers; the body checks below
            // accept a null mail item.
            var item = attachmentContainer as O.MailItem;

            const string PidTagAttachMethod = "http://schemas.microsoft.com/mapi/proptag/0x37140003";
            dynamic PR_AttachMethod = attachmentPropertyAccessor.GetProperty(PidTagAttachMethod);

            bool isInline = PR_AttachMethod == AttachmentInlineFlag;
            // Only inline attachments, encrypted items and unsent mail items go on; everything
            // else is deferred. The pattern is false when item is null, so a non-mail container
            // defers unless it is inline or encrypted.
            if (!isInline && !isEncrypted && !(item is { Sent: false }))
                return null;

            // The checks short-circuit, so a match on content ID skips reading the location and
            // disposition properties.
            return CheckAttachmentContentIdIsInEmailBody(item, attachmentPropertyAccessor, mailHtmlBody) ||
                   CheckAttachmentLocationIsInEmailBody(item, attachmentPropertyAccessor, mailHtmlBody) ||
                   CheckAttachmentDisposition(attachmentPropertyAccessor);
        }
        
        private static bool? CheckAppointmentOrMeetingItemAttachmentIsEmbedded(dynamic attachmentContainer,
                                                                               O.PropertyAccessor attachmentPropertyAccessor,
                                                                               string fileName,
                                                                               bool isEncrypted)
        {
            const string PidTagAttachMethod = "http://schemas.microsoft.com/mapi/proptag/0x37140003";
            dynamic PR_AttachMethod = attachmentPropertyAccessor.GetProperty(PidTagAttachMethod);
            // This is true for any appointment, inline or not, and the next line also adds every
            // meeting item.
            dynamic isAppointmentItemInline = PR_AttachMethod == AttachmentInlineFlag || attachmentContainer is O.AppointmentItem;
            dynamic isMeetingItemInline = isAppointmentItemInline || attachmentContainer is O.MeetingItem;

            if (!isMeetingItemInline && !isEncrypted)
                return null;

            // For these items the body is not searched. A content ID that starts with the file
            // name, any content location, or an inline disposition is enough.
            return CheckFileNameInAttachmentContentId(attachmentPropertyAccessor, fileName) ||
                   CheckAttachmentLocationIsNotEmpty(attachmentPropertyAccessor) ||
                   CheckAttachmentDisposition(attachmentPropertyAccessor);
        }
        
        private static bool CheckAttachmentContentIdIsInEmailBody(O.MailItem mailItem, O.PropertyAccessor attachmentPropertyAccessor, string mailHtmlBody)
        {
            var attachmentContentId = GetAttachmentContentId(attachmentPropertyAccessor);

            if (string.IsNullOrEmpty(attachmentContentId)) 
                return false;
            
            var attachmentContentIdWithoutPrefix = attachmentContentId;
            var htmlBody = string.IsNullOrEmpty(mailHtmlBody) ? mailItem?.HTMLBody : mailHtmlBody;

            // If the item is not an HTML mail item (null included), a non-empty content ID alone
            // counts as embedded. Otherwise the body must contain it; for example, a content ID
            // "img1@x" matches a body holding "cid:img1@x".
            return mailItem is not { BodyFormat: O.OlBodyFormat.olFormatHTML } || htmlBody.Contains(attachmentContentIdWithoutPrefix);
        }

        private static bool CheckAttachmentLocationIsInEmailBody(O.MailItem mailItem, O.PropertyAccessor attachmentPropertyAccessor, string mailHtmlBody)
        {
            var attachmentLocation = GetAttachmentLocation(attachmentPropertyAccessor);

            if (string.IsNullOrEmpty(attachmentLocation)) 
                return false;
            
            var htmlBody = string.IsNullOrEmpty(mailHtmlBody) ? mailItem?.HTMLBody : mailHtmlBody;

            // This uses the same rule as the content-ID check: a non-HTML or null item accepts any
            // non-empty location.
            return mailItem is not { BodyFormat: O.OlBodyFormat.olFormatHTML } || htmlBody.Contains(attachmentLocation);
        }
        
        /// <summary>
        /// This reads both string-typed variants of the content-disposition tag and matches
        /// "inline" without regard to case. Any exception yields false.
        /// </summary>
        private static bool CheckAttachmentDisposition(O.PropertyAccessor attachmentPropertyAccessor)
        {
            try
            {
                const string PR_ATTACH_CONTENT_DISPOSITION = "http://schemas.microsoft.com/mapi/proptag/0x3716001E";
                const string PR_ATTACH_CONTENT_DISPOSITION2 = "http://schemas.microsoft.com/mapi/proptag/0x3716001F";

                var attachmentDispositionStr = GetPropertyValue(attachmentPropertyAccessor, PR_ATTACH_CONTENT_DISPOSITION);
                var attachmentDisposition2Str = GetPropertyValue(attachmentPropertyAccessor, PR_ATTACH_CONTENT_DISPOSITION2);

                return string.Equals(attachmentDispositionStr, "inline", StringComparison.OrdinalIgnoreCase) ||
                       string.Equals(attachmentDisposition2Str, "inline", StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }
        
        private static bool CheckFileNameInAttachmentContentId(O.PropertyAccessor attachmentPropertyAccessor, string fileName)
        {
            var attachmentContentId = GetAttachmentContentId(attachmentPropertyAccessor);

            if (string.IsNullOrEmpty(attachmentContentId)) 
                return false;

            // A missing file name accepts any non-empty content ID. Otherwise the match is a
            // case-sensitive prefix, so "logo.png" matches "logo.png@abc" but not "LOGO.png@abc".
            return string.IsNullOrEmpty(fileName) || attachmentContentId.StartsWith(fileName);
        }
        
        private static bool CheckAttachmentLocationIsNotEmpty(O.PropertyAccessor attachmentPropertyAccessor)
        {
            var attachmentLocation = GetAttachmentLocation(attachmentPropertyAccessor);

            return !string.IsNullOrEmpty(attachmentLocation);
        }

        private static string GetAttachmentLocation(O.PropertyAccessor attachmentPropertyAccessor)
        {
            const string PR_ATTACH_CONTENT_LOCATION = "http://schemas.microsoft.com/mapi/proptag/0x3713001E";
            const string PR_ATTACH_CONTENT_LOCATION2 = "http://schemas.microsoft.com/mapi/proptag/0x3713001F";

            // The second variant is tried only when the first returns null. A failed first read
            // returns an empty string, which stops the fallback.
            return GetPropertyValue(attachmentPropertyAccessor, PR_ATTACH_CONTENT_LOCATION) ??
                   GetPropertyValue(attachmentPropertyAccessor, PR_ATTACH_CONTENT_LOCATION2);
        }

        private static string GetAttachmentContentId(O.PropertyAccessor attachmentPropertyAccessor)
        {
            const string PR_ATTACH_CONTENT_ID = "http://schemas.microsoft.com/mapi/proptag/0x3712001E";
            const string PR_ATTACH_CONTENT_ID2 = "http://schemas.microsoft.com/mapi/proptag/0x3712001F";

            return GetPropertyValue(attachmentPropertyAccessor, PR_ATTACH_CONTENT_ID) ??
                   GetPropertyValue(attachmentPropertyAccessor, PR_ATTACH_CONTENT_ID2);
        }

        private static string GetPropertyValue(O.PropertyAccessor attachmentPropertyAccessor, string schemaName)
        {
            try
            {
                // A read that throws, or a value that cannot be converted to string, yields an
                // empty string instead of an exception.
                return attachmentPropertyAccessor.GetProperty(schemaName);
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
