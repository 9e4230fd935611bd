/*
 * Resolves an Outlook item's sender address: the first lookup is kept if it passes the format
 * check; otherwise a fallback is picked by sender email type and by whether the item was sent.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Outlook;
using ND.Telemetry.Logging.Interfaces;
using Exception = System.Exception;
using InternetOnly = Microsoft.Office.Interop.Outlook.InternetOnly;
using Task = System.Threading.Tasks.Task;

// ReSharper disable InconsistentNaming

namespace ZentaNor.EmailManagement.OutlookUtilities
{
    /// <summary>
    /// Includes helper methods interacting with Outlook items and their recipients.
    /// </summary>
    internal sealed partial class OutlookUtilities : IOutlookUtilities
    {
        private string GetSenderEmailAddress(dynamic outlookItem, dynamic outlookItemSender, string entryIdFromRdo = null)
        {
            string emailAddress = GetSenderEmailAddressByProperty(outlookItem, outlookItemSender, entryIdFromRdo);

            if (!IsEmailAddressInCorrectFormat(emailAddress))
            {
                // "EX" marks an Exchange-type sender, which goes to its own helper instead of the
                // item's address fields.
                if (outlookItem.SenderEmailType == "EX")
                {
                    emailAddress = GetSenderEmailAddressForExchangeFormattedEmailType(outlookItem, outlookItemSender);
                }
                else
                {
                    // An unsent item takes the address of the account it will be sent with; a sent
                    // item reads SenderEmailAddress.
                    if (!IsOutlookItemSent(outlookItem))
                    {
                        emailAddress = outlookItem.SendUsingAccount?.SmtpAddress;
                        //it can be null pointer exception hense this chack
                    }
                    else
                    {
                        emailAddress = outlookItem.SenderEmailAddress;
                    }
                }
            }

            // Fallback values are returned without a second format check and may be null.
            return emailAddress;

        }
    }
}
