/*
 * Gathers recipient addresses and message ids for Outlook items, using a Redemption manager and
 * the item's raw transport header text. GetRecipientsByRedemption resolves an entry id and goes on
 * only when the item is not new and IsOutlookConnectedToExchange holds. It then reads recipients
 * up to the count from GetRecipientsMaximumCount and splits them into To and Cc lists.
 * GetMessageIdByHeader scans header text line by line for a named header. GetMessageIdByRedemption
 * asks the manager for an id by entry id without forcing an Exchange connection.
 */
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using ZentaNor.EmailManagement.OutlookUtilities.Logging;

namespace ZentaNor.EmailManagement.OutlookUtilities
{
    internal sealed partial class OutlookUtilities : IOutlookUtilities
    {
        /// <summary>
        /// Returns two lists that stay empty when the item is new, the Exchange check fails or the
        /// manager returns no recipients.
        /// </summary>
        private (List<string> recipientsTo, List<string> recipientsCc) GetRecipientsByRedemption(dynamic outlookItem, int? recipientsLimit, string entryIdFromRdoItem = null)
        {
            var recipientsTo = new List<string>();
            var recipientsCc = new List<string>();
            try
            {
                // A non-empty entryIdFromRdoItem takes precedence over the item's own EntryID.
                var entryId = string.IsNullOrEmpty(entryIdFromRdoItem) ? outlookItem.EntryID : entryIdFromRdoItem;
                var isNewItem = IsNewItem(entryId);
                if (!isNewItem && IsOutlookConnectedToExchange(entryId))
                {
                    var recipients = redemptionManager.GetRdoRecipients(entryId);
                    if (recipients != null)
                    {
                        // Sent items ignore the limit, so every recipient of a sent message is
                        // read.
                        var recipientsMaximumCount = GetRecipientsMaximumCount(IsOutlookItemSent(outlookItem), recipients.Count, recipientsLimit);
                        var i = 0;
                        while (i < recipientsMaximumCount)
                        {
                            // The loop reads positions 1 through the maximum count, so the
                            // collection is addressed from 1; with a maximum of 2, positions 1 and
                            // 2 are read.
                            var recipient = recipients[i + 1];
                            // Type 1 goes to To and type 2 to Cc; any other type is skipped and
                            // still counts toward the maximum.
                            switch (recipient.Type)
                            {
                                case 2:
                                    recipientsCc.Add(recipient.SMTPAddress);
                                    break;
                                case 1:
                                    recipientsTo.Add(recipient.SMTPAddress);
                                    break;
                            }

                            i++;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // An exception is logged rather than thrown, and any addresses already added are
                // still returned.
                e.Log(TraceEventType.Error);
            }

            return (recipientsTo, recipientsCc);
        }
        /// <summary>
        /// For example, an unsent item with 10 recipients and a limit of 4 gives 4, while a sent
        /// item or a null limit gives 10.
        /// </summary>
        private int GetRecipientsMaximumCount(bool isSentItem, int recipientsCount, int? recipientsLimit)
        {
            if (isSentItem || !recipientsLimit.HasValue)
                return recipientsCount;

            return Math.Min(recipientsCount, recipientsLimit.Value);
        }
        
        /// <summary>
        /// Returns null when no line starts with headerName; the match ignores case.
        /// </summary>
        private string GetMessageIdByHeader(PropertyAccessor propertyAccessor, string headerName)
        {
            var strHeaders = GetHeaders(propertyAccessor);
            string messageId = null;
            using (var reader = new StringReader(strHeaders))
            {
                //Looking for special message header string that contains transport message headers
                //PR_TRANSPORT_MESSAGE_HEADERS_W https://learn.microsoft.com/en-us/office/client-developer/outlook/mapi/pr-transport-message-headers-canonical-property
                string line = string.Empty;
                // ReadLine returns null at the end of the text, which ends the scan.
                while (line != null)
                {
                    line = reader.ReadLine();
                    
                    //It needs to exclude case, when messageId info can pain on next line after property name
                    //For example, gmail can put messageId info to a separate line in this way:
                    //'Message-ID:
                    //<...>'
                    //So we first try to get value on the same line, but if there's no appropriate value
                    //process the next line
                    if (line != null && !string.IsNullOrEmpty(line) 
                                     && line.StartsWith(headerName, StringComparison.OrdinalIgnoreCase))
                    {
                        messageId = GetSpecificHeaderValue(line);
                        if (!string.IsNullOrEmpty(messageId))
                            break;
                        
                        // When the header line has no value, the following line, trimmed, is taken
                        // as the id; an empty or missing next line leaves the same-line result.
                        var nextLine = reader.ReadLine();
                        if (string.IsNullOrEmpty(nextLine))
                            break;
                        messageId = nextLine.Trim();
                        break;
                    }
                }
            }

            return messageId;
        }
        
        private string GetMessageIdByRedemption(dynamic outlookItem)
        {
            // Returns an empty string rather than null when the item has no entry id.
            string messageId = string.Empty;
            //Try to get info from Redemption explicitly for special cases
            string entryId = (string)outlookItem.EntryID;
            if (!string.IsNullOrEmpty(entryId))
            {
                // Passing false means the lookup does not force a connection to the Exchange
                // server, so a miss is logged as coming from cached items.
                messageId = redemptionManager.TryGetMessageIdByRedemption(entryId, forceConnectToExchangeServer: false);
                
                if (string.IsNullOrEmpty(messageId))
                    "Couldn't get message id by Redemption from cached items". Log(TraceEventType.Warning);
            }

            return messageId;
        }
    }
}
