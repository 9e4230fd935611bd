/*
 * Copies an EmailInfo into the EmailMetadata model, mapping MessageId to EmailId and To, CC and
 * BCC to the recipient lists.
 */
using System.Linq;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.EmailData.Contracts.Models;

namespace ZentaNor.Client.Common.Extensions
{

    public static class EmailInfoExtensions
	{

		#region Public Methods and Operators

		/// <summary>
		/// A null source gives null. A null attachment list stays null; otherwise each attachment
		/// keeps only its name in a new list.
		/// </summary>
		public static EmailMetadata ToEmailMetadata(this EmailInfo source)
		{
			return source == null
				   ? null
				   : new EmailMetadata
					 {
						 EmailId = source.MessageId,
						 EmlConversationId = source.EmlConversationId,
						 ConversationId = source.ConversationId,
						 Subject = source.Subject,
						 From = source.From,
						 ToRecipients = source.To,
						 CcRecipients = source.CC,
						 BccRecipients = source.BCC,
						 Attachments = source.Attachments?.Select(i => new AttachmentInfo(i.Name))
											 .ToList()
					 };
		}

		#endregion

	}

}
