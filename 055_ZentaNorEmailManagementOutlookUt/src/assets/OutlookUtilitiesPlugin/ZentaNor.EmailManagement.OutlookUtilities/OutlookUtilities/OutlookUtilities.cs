/*
 * Builds the To and Bcc address lists of a dynamic Outlook item, reading only as many recipients
 * as GetRecipientsMaximumCount allows for its sent state and the optional limit; failures are
 * logged and partial lists returned.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Mail;
using ZentaNor.EmailManagement.OutlookUtilities.Logging;
using System.Collections.Generic;

namespace ZentaNor.EmailManagement.OutlookUtilities
{
    internal sealed partial class OutlookUtilities: IOutlookUtilities
    {      

        private (List<string> to, List<string> bcc) GetRecipients(dynamic outlookItem, int? recipientsLimit)
        {
            // Created outside the try so an exception mid-loop still returns the addresses already
            // added.
            var to = new List<string>();
            var bcc = new List<string>();

            try
            {
                var recipients = outlookItem.Recipients;
                if (recipients != null && recipients.Count > 0)
                {
                    var recipientsCount = GetRecipientsMaximumCount(IsOutlookItemSent(outlookItem), recipients.Count, recipientsLimit);
                    for (var i = 0; i < recipientsCount; i++)
                    {
                        // Outlook collections are 1-based, so loop index i maps to item i + 1.
                        var recipient = recipients[i + 1];
                        // Unresolved recipients fall back to the address entry's name, while
                        // resolved ones read the address through the property accessor.
                        string email = !recipient.Resolved
                            ? recipient.AddressEntry.Name
                            : recipient.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x39FE001E").ToString();

                        if (!string.IsNullOrEmpty(email))
                        {
                            switch (recipient.Type)
                            {
                                case 1: //olTo
                                    to.Add(email);
                                    break;
                                // Type 2 entries go to the bcc list, and other types are skipped.
                                case 2:
                                    bcc.Add(email);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                e.Log(TraceEventType.Error);
            }

            return (to, bcc);
        }
        
    }
}
