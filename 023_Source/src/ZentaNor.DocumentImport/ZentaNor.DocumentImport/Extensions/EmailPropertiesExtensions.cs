/*
 * Maps an EmailProperties record onto an EmailMetadata model, copying its identifiers, subject and
 * recipients.
 */
namespace ZentaNor.DocumentImport.Extensions
{
    using System.Linq;
    using ZentaNor.DocumentImport.DAL.Models;
    using ZentaNor.DocumentImport.Models;

    internal static class EmailPropertiesExtensions
    {
        internal static EmailMetadata ToEmailMetadata(this EmailProperties source)
        {
            // A null source gives a null result instead of throwing.
            if(source is null)
            {
                return null;
            }
            
            // A null attachment list stays null; a list such as "a.pdf", "b.txt" becomes two
            // EmailAttachmentMetadata entries with those names.
            return new EmailMetadata
            {
                EmailId = source.MessageId,
                EmlConversationId = source.EmlConversationId,
                ConversationId = source.ConversationId,
                Subject = source.Subject,
                From = source.From,
                ToRecipients = source.To,
                CcRecipients = source.CC,
                Attachments = source.Attachments?.Select(i => new EmailAttachmentMetadata { Name = i })?.ToList()
            };
        }
    }
}
