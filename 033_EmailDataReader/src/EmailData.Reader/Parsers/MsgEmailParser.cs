/*
 * Parses Outlook .msg files into the same EmailInfo model through MsgReader's Outlook storage
 * reader. The message is opened read-only and disposed when ParseEmail returns, and each
 * header-derived field is read through InvokeFunctionSafe so a failure names the field.
 * Conversation IDs come from MAPI properties looked up by tag: a tracked conversation index when
 * it is valid, otherwise an MD5 hash of the conversation topic. Recipients are filtered by type
 * and formatted as display name with address, and hidden attachments are left out.
 */
using EnsureThat;
using MsgReader.Outlook;
using static MsgReader.Outlook.Storage;
using ZentaNor.EmailData.Contracts;
using ZentaNor.EmailData.Contracts.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ZentaNor.EmailData.Contracts.Exceptions;

namespace ZentaNor.EmailData.Parsers
{
    public class MsgEmailParser : BaseEmailParser, IEmailParser
    {
        private const string MsgEmailExtension = @".msg";
        private const string PidTagConversationTopic = "0070";
        private const string PidTagConversationIndex = "0071";
        private const string PidTagInternetReferences = "1039";
        private const string PidTagConversationIndexTracking = "3016";

        /// <summary>
        /// References may be separated by commas, spaces or line breaks, and any of these ends the
        /// first message ID.
        /// </summary>
        private static readonly char[] referenceDelimiters = new char[] { ',', ' ', '\n', '\r' };

        public bool CanParseEmail(string filePath)
        {
            string extension = Path.GetExtension(filePath);
            return !String.IsNullOrEmpty(extension) && String.Equals(MsgEmailExtension, extension, StringComparison.OrdinalIgnoreCase);
        }

        public EmailInfo ParseEmail(string filePath)
        {
            Ensure.That(filePath, nameof(filePath)).IsNotNull();

            using (var msg = new MsgReader.Outlook.Storage.Message(filePath, FileAccess.Read))
            {
                var msgModel = new EmailInfo();

                msgModel.MessageId = msg.Id;
                // SentOn may be null, which gives a null SentDate instead of an exception.
                msgModel.SentDate = InvokeFunctionSafe(() => msg.SentOn?.UtcDateTime, "SentDate");
                msgModel.Subject = InvokeFunctionSafe(() => msg.Subject, "Subject");
                msgModel.ConversationId = InvokeFunctionSafe( () => GetConversationId( msg ), "ConversationId" );
                // Must run after ConversationId is assigned, because it falls back to that value
                // when no references property exists.
                msgModel.EmlConversationId = InvokeFunctionSafe( () => GetEmlConversationId( msg ) ?? msgModel.ConversationId, "EmlConversationId" );
                msgModel.From = InvokeFunctionSafe( () => GetFromString( msg.Sender, msg.Headers ), "From" );
                // Recipients of type Unknown are reported under To; To, CC and BCC are an empty
                // string, not null, when no recipient matches, since joining nothing yields an
                // empty string.
                msgModel.To = InvokeFunctionSafe( () => GetRecipientsString( msg.Recipients, new List<RecipientType>() { RecipientType.To, RecipientType.Unknown } ), "To" );
                msgModel.CC = InvokeFunctionSafe( () => GetRecipientsString( msg.Recipients, new List<RecipientType>() { RecipientType.Cc } ), "CC" );
                msgModel.BCC = InvokeFunctionSafe( () => GetRecipientsString( msg.Recipients, new List<RecipientType>() { RecipientType.Bcc } ), "BCC" );
                // Attachments are read outside InvokeFunctionSafe, so their failures propagate
                // unwrapped.
                msgModel.Attachments = GetAttachmentCollection( msg.Attachments );

                return msgModel;
            }
        }

        private IList<EmailAttachmentInfo> GetAttachmentCollection(List<Object> msgAttachments)
        {
            var collection = new List<EmailAttachmentInfo>();

            foreach (var attachment in msgAttachments)
            {
                var attachmentName = GetAttachmentName(attachment);

                if (!string.IsNullOrEmpty(attachmentName))
                {
                    collection.Add(new EmailAttachmentInfo()
                    {
                        Name = attachmentName,
                    });
                }
            }

            // An empty list becomes null, as in the EML parser.
            return collection.Any() ? collection : null;
        }

        private string GetAttachmentName(object attachment)
        {
            // Hidden attachments fall through to the empty name, and the caller skips them.
            if( attachment is Attachment attach && !attach.Hidden)
            {
                return attach.FileName;
            }

            // An embedded message is listed by its FileName.
            if (attachment is MsgReader.Outlook.Storage.Message msg)
            {
                return msg.FileName;
            }

            return String.Empty;
        }

        private string GetFromString(Sender sender, MsgReader.Mime.Header.MessageHeader msgHeaders)
        {
            if (String.IsNullOrEmpty(sender?.DisplayName))
            {
                if (!String.IsNullOrEmpty(msgHeaders?.From.DisplayName))
                {
                    return msgHeaders.From.DisplayName + " (" + msgHeaders.From.Address + ")";
                }
                return msgHeaders?.From.Address;
            }

            // A Sender header, when present, supplies the address; otherwise the Sender object's
            // email is used.
            var email = msgHeaders?.Sender != null ? msgHeaders.Sender.Address : sender.Email;
            // The From header's display name is used when it ends with an apostrophe or a Sender
            // header exists; otherwise the Sender object's display name is used.
            var name = msgHeaders != null && ((msgHeaders.From.DisplayName != null && msgHeaders.From.DisplayName.EndsWith( @"'" )) || msgHeaders.Sender != null) ? msgHeaders.From.DisplayName : sender.DisplayName;

            if (!String.IsNullOrEmpty(name))
            {
                return name + " (" + email + ")";
            }
            return email;
        }

        private string GetRecipientsString(IEnumerable<Recipient> recipients, ICollection<RecipientType> recipientTypes)
        {
            return string.Join( "; ", recipients.Where( x => x.Type != null && recipientTypes.Contains( x.Type.Value ) ).Select( x =>
                                                                                                                                 {
                                                                                                                                     return !string.IsNullOrEmpty( x.DisplayName ) ? x.Email == null || x.DisplayName.Contains( x.Email ) ? x.DisplayName : x.DisplayName + " (" + x.Email + ")" : x.Email;
                                                                                                                                 } ) );
        }

        private string GetConversationId(MsgReader.Outlook.Storage msg)
        {
            bool? isConversationIndexTracking = (bool?)msg.GetMapiProperty(PidTagConversationIndexTracking);
            byte[] conversationIndex = (byte[])msg.GetMapiProperty(PidTagConversationIndex);

            // The index is used only when tracking is on, it has at least 22 bytes and its first
            // byte is 1; bytes 6 to 21 then give a 32-character hex ID.
            if (isConversationIndexTracking == true && conversationIndex.Length >= ConversationIndexMinLength && conversationIndex[0] == 1)
            {
                var hash = conversationIndex.Skip(GuidOffset).Take(GuidLength).ToArray();
                return ConvertToStringAndReplaceDashes(hash);
            }

            // Otherwise the topic is hashed, so messages with the same topic get the same ID; an
            // empty topic gives String.Empty, not null.
            var conversationTopic = (string)msg.GetMapiProperty(PidTagConversationTopic);
            if (string.IsNullOrEmpty(conversationTopic))
            {
                return String.Empty;
            }

            using (var md5 = new MD5CryptoServiceProvider())
            {
                // Only the first 255 characters of the topic are hashed as UTF-8, and the 16-byte
                // MD5 digest becomes 32 uppercase hex characters.
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(conversationTopic.Substring(0, Math.Min(255, conversationTopic.Length))));
                return ConvertToStringAndReplaceDashes(hash);
            }
        }

        private string GetEmlConversationId( MsgReader.Outlook.Storage.Message msg )
        {
            // The property is read through the Storage base type; a missing or non-string value
            // gives null.
            var references = ((MsgReader.Outlook.Storage)msg).GetMapiProperty( PidTagInternetReferences ) as string;

            if( references == null )
            {
                return null;
            }
            //Splits the string of format "message_id_1 message_id_2 message_id_3" and returns the first message ID.
            return references.Split( referenceDelimiters, 2, StringSplitOptions.RemoveEmptyEntries ).FirstOrDefault();
        }

        private string ConvertToStringAndReplaceDashes(byte[] hash)
        {
            // BitConverter renders bytes as "0A-1B", and removing the dashes gives "0A1B".
            return BitConverter.ToString(hash, 0).Replace("-", String.Empty);
        }
    }
}
