/*
 * Builds three identifiers for an Outlook item when it is constructed: the item's conversation ID,
 * a conversation key taken from the References line of the raw headers, and a message ID from the
 * injected utilities. The header key falls back to the conversation ID, so ConversationId must be
 * assigned before EmlConversationId.
 */
using System;
using System.Text.RegularExpressions;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.EmailManagement.OutlookUtilities;
using ZentaNor.Client.OutlookAddIn.Helpers;

namespace ZentaNor.Client.OutlookAddIn
{
    public class ExtendedOutlookMessageInfo
    {
        private const int GettingMessageIdMaxAttempt = 18;

        public ExtendedOutlookMessageInfo(
            object item,
            IOutlookUtilities outlookUtilities,
            IMarshalWrapper marshalWrapper)
        {
            ConversationId = item.GetOutlookItemConversationID();
            EmlConversationId = GetEmlConversationId(() => item.GetOutlookItemRawHeader(marshalWrapper), ConversationId);
            MessageID = outlookUtilities.GetMessageId(item, GettingMessageIdMaxAttempt);
        }

        public string MessageID { get; private set; }

        public string ConversationId { get; private set; }

        public string EmlConversationId { get; private set; }

        private string GetEmlConversationId(Func<string> getHeadeFunc, string conversationID)
        {
            string result = null;
            string headersString = getHeadeFunc();

            if (!string.IsNullOrEmpty(headersString))
            {
                var emailRegEx = new Regex("<[^>]+@[^>]+\\.[^>]+>");                        //regular expression for email address
                var referenceKeyRegEx = new Regex("References:\\s(<[^>]+@[^>]+\\.[^>]+>)+");    //regular expression for full reference header
                result = emailRegEx.Match(referenceKeyRegEx.Match(headersString).ToString()).ToString();
            }

            if (string.IsNullOrEmpty(result))
            {
                return conversationID;
            }
        
            return result;
        }
    }
}
