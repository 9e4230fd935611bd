/*
 * Parses .eml files with MsgReader's MIME loader into an EmailInfo. ParseEmail reads each
 * header-derived field through InvokeFunctionSafe, so a failure names the field, then builds the
 * attachment list without inline parts, nameless calendar parts and hidden S/MIME parts. The
 * conversation ID comes from a Thread-Index header in mail that also carries Exchange headers,
 * decoded from Base64 or hex. The EML conversation ID is the first References entry and falls back
 * to the conversation ID. Recipients are formatted as display name plus address and joined with
 * semicolons.
 */
using EnsureThat;
using MsgReader;
using ZentaNor.EmailData.Contracts;
using ZentaNor.EmailData.Contracts.Exceptions;
using ZentaNor.EmailData.Contracts.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text.RegularExpressions;
using MsgReader.Mime.Header;

namespace ZentaNor.EmailData.Parsers
{
    public class EmlEmailParser : BaseEmailParser, IEmailParser
    {
        private const string EmlEmailExtension = @".eml";
        private const char SemicolonSeparator = ';';
        private static readonly List<string> SMIMEHiddenAttachmentMediaTypes = new List<string>() { "application/pkcs7-mime", "application/x-pkcs7-mime", "application/octet-stream" };
        private const string ThreadIndexHeaderName = @"Thread-Index";
        private const string CalendarMediaType = @"text/calendar";
        private const string SMIMEHiddenAttachmentExtension = @".p7m";

        /// <summary>
        /// A Thread-Index is used only when some header name starts with one of these prefixes,
        /// compared case-insensitively.
        /// </summary>
        private static readonly List<string> msHeaders =
            new List<string>
                {
                    "x-exchange-",
                    "x-microsoft-exchange-",
                    "x-ms-exchange-",
                
                };

        public bool CanParseEmail(string filePath)
        {
            string extension = Path.GetExtension(filePath);
            // Only the final extension is compared, ignoring case, so "mail.EML" is accepted and
            // "mail.eml.txt" is not.
            return !String.IsNullOrEmpty(extension) && String.Equals(EmlEmailExtension, extension, StringComparison.OrdinalIgnoreCase);
        }

        public EmailInfo ParseEmail(string filePath)
        {
            Ensure.That(filePath, nameof(filePath)).IsNotNull();
            var eml = MsgReader.Mime.Message.Load(new FileInfo(filePath));

            // Every later field reads eml.Headers, so a null header block is rejected here with a
            // parsing exception instead of a null reference inside each lambda.
            if (eml.Headers == null)
            {
                throw new EmailAttributesParsingException($"Could not parse an email document: {"email headers are null."}");
            }


            var emlModel = new EmailInfo();
            
            // MessageId and the attachment list are read outside InvokeFunctionSafe, so their
            // failures propagate unwrapped.
            emlModel.MessageId = eml.Id;
            emlModel.SentDate = InvokeFunctionSafe(() => eml.Headers.DateSent.UtcDateTime, "SentDate" );
            emlModel.Subject = InvokeFunctionSafe(() => eml.Headers.Subject, "Subject");
            emlModel.ConversationId = InvokeFunctionSafe(() => GetConversationId(eml), "ConversationId");
            // Must run after ConversationId is assigned, because it falls back to that value when
            // References gives nothing.
            emlModel.EmlConversationId = InvokeFunctionSafe(() => GetEmlConversationId(eml) ?? emlModel.ConversationId, "EmlConversationId");
            // A missing From header gives null; To, CC and BCC go through GetRecipientsString,
            // which gives null for an empty list.
            emlModel.From = InvokeFunctionSafe(() => eml.Headers.From != null ? GetRecipientString(eml.Headers.From) : null, "From");
            emlModel.To = InvokeFunctionSafe(() => GetRecipientsString(eml.Headers.To), "To");
            emlModel.CC = InvokeFunctionSafe(() => GetRecipientsString(eml.Headers.Cc), "CC" );
            emlModel.BCC = InvokeFunctionSafe(() => GetRecipientsString(eml.Headers.Bcc), "BCC"  );
            emlModel.Attachments = GetAttachmentCollection( eml.Attachments );


            return emlModel;
        }

        private IList<EmailAttachmentInfo> GetAttachmentCollection(IReadOnlyCollection<MsgReader.Mime.MessagePart> emlAttachments)
        {
            // Attachments keep MsgReader's order, and only their file names are kept.
            var collection = emlAttachments.Where( attachment => !IsEmbeddedAttachment( attachment ) ).Select( attachment => new EmailAttachmentInfo()
                                                                                                                   {
                                                                                                                       Name = attachment.FileName
                                                                                                                   } ).ToList();
            // An empty result becomes null rather than an empty list.
            return collection.Any() ? collection : null;
        }

        private bool IsEmbeddedAttachment( MsgReader.Mime.MessagePart emlAttachment )
        {
            //Mark attachments as embedded only in case of certain conditions. More conditions can be added in the future
            //All senitive comments can be found by searching the following tag: <SMIME-related>.

            if( emlAttachment.IsInline )
            {
                return true;
            }

            //There are to types of attachments with specified content types and without of a file name: text/calendar and application/pkcs7-mime
            //The following section handles the detection and exclusion of text/calendar attachments.
            if( emlAttachment.ContentType != null && string.IsNullOrEmpty( emlAttachment.ContentType.Name ) &&
                String.Equals( emlAttachment.ContentType.MediaType, CalendarMediaType, StringComparison.OrdinalIgnoreCase ) )
            {
                // Reached only for a text/calendar part whose Content-Type carries no name; a
                // named calendar file stays a regular attachment.
                return true;
            }

            //The following section detects an excludes application/pkcs7-mime type attachments. This is the media type of a hidden S/MIME attachment
            //Note that there are a few media types of hidden S/MIME attachments, that only have a specified content type, the file name is extension is fixed.
            //<SMIME-related>
            if( emlAttachment.ContentType != null && String.Equals( Path.GetExtension( emlAttachment.FileName ), SMIMEHiddenAttachmentExtension ) &&
                SMIMEHiddenAttachmentMediaTypes.Contains( emlAttachment.ContentType.MediaType, StringComparer.OrdinalIgnoreCase ) )
            {
                // Reached when the file name has the .p7m extension and the media type is one of
                // the three listed, compared ignoring case.
                return true;
            }

            return false;
        }

        private string GetConversationId(MsgReader.Mime.Message eml)
        {
            // The Thread-Index value is looked up among UnknownHeaders; a missing or empty value
            // gives null.
            string conversationId = eml.Headers?.UnknownHeaders[ThreadIndexHeaderName];

            if (string.IsNullOrEmpty(conversationId))
            {
                return null;
            }

            var headerNames = eml.Headers.UnknownHeaders.Keys.Cast<String>().Where( header => !string.IsNullOrEmpty( header ) );
            // Without any header starting with an Exchange prefix the Thread-Index is ignored and
            // null is returned, leaving EmlConversationId to References alone.
            if( !headerNames.Any( header => msHeaders.Any( x => header.StartsWith( x, StringComparison.InvariantCultureIgnoreCase ) ) ) )
            {
                return null;
            }

            return GetGuidFromConversationIndex(conversationId);
        }

        private string GetGuidFromConversationIndex(string conversationIndex)
        {
            byte[] conversationIndexBytes = null;

            try
            {
                // Base64 is tried first; a 22-byte index is 32 Base64 characters and decodes back
                // to 22 bytes here.
                conversationIndexBytes = Convert.FromBase64String(conversationIndex);
            }
            catch (FormatException)
            {
                // If Base64 fails, a value made only of hex digits is decoded two digits per byte;
                // anything else leaves the bytes null and the method returns null.
                if (Regex.IsMatch(conversationIndex, @"\A\b[0-9a-fA-F]+\b\Z"))
                {
                    conversationIndexBytes = HexStringToByteArray(conversationIndex);
                }
            }

            if (conversationIndexBytes != null && conversationIndexBytes.Length >= ConversationIndexMinLength)
            {
                // Bytes 6 to 21 are printed as uppercase hex without dashes, so 16 bytes become 32
                // characters, for example bytes 0A 1B become "0A1B".
                return BitConverter.ToString(conversationIndexBytes, GuidOffset, GuidLength).Replace("-", String.Empty);
            }

            return null;
        }

        private string GetRecipientsString(IEnumerable<MsgReader.Mime.Header.RfcMailAddress> recipients)
        {
            var emailRecipients = recipients.ToList();

            if (emailRecipients.Count == 0)
            {
                return null;
            }

            var recipientsCollection = (emailRecipients.Count == 1 && emailRecipients.First().Raw.Contains(SemicolonSeparator)
                                       ? GetRecipientsFromSemicolonSeparatedString(emailRecipients.First().Raw)
                                       : emailRecipients.Select(GetRecipientString));

            return string.Join($"{SemicolonSeparator} ", recipientsCollection.ToArray());
        }

        private IEnumerable<string> GetRecipientsFromSemicolonSeparatedString( string semicolonSeparatedString )
        {
            // Pieces left blank by doubled or trailing semicolons are dropped after trimming.
            return semicolonSeparatedString.Split( SemicolonSeparator ).Select( x => x.Trim() ).Where( x => !string.IsNullOrWhiteSpace( x ) );
        }

        private string GetRecipientString( MsgReader.Mime.Header.RfcMailAddress recipient )
        {
            Ensure.That(recipient, nameof(recipient)).IsNotNull();
            
            string displayName = recipient.DisplayName;
            string address = recipient.Address;

            if (String.IsNullOrEmpty(displayName))
            {
                return address;
            }
            //email address can be a display name in some cases, while This occurs, we ignore the actual email address.
            if (recipient.DisplayName.IndexOf('@') <= 0)
            {
                return displayName + " (" + address + ")";
            }

            return displayName;
        }

        private string GetEmlConversationId(MsgReader.Mime.Message eml)
        {
           var references = eml.Headers.References;
           if( references == null )
           {
               return null;
           }
            // The first non-empty References entry is used, so an empty or all-empty list gives
            // null and the caller falls back to ConversationId.
            return references.FirstOrDefault(e => !string.IsNullOrEmpty(e));
        }
        private byte[] HexStringToByteArray(string hexData)
        {
            Ensure.String.IsNotNullOrWhiteSpace(hexData, nameof(hexData));

            // The length is halved with integer division, so a trailing odd digit is not
            // converted; "0A1B" gives bytes 0x0A and 0x1B.
            byte[] data = new byte[hexData.Length / 2];

            for (int index = 0; index < hexData.Length / 2; index++)
            {
                string value = hexData.Substring(index * 2, 2);
                data[index] = Convert.ToByte(value, 16);
            }

            return data;
        }
    }
}
