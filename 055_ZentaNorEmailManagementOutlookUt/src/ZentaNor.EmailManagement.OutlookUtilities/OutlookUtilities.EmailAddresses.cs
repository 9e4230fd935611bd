/*
 * Reads recipient and sender addresses from an Outlook item and reports whether the default
 * account is connected to Exchange. Recipient lookup first probes the item's properties; if that
 * probe yields null, it falls back to Redemption using the optional entry ID. Sender lookup
 * catches every exception and logs COM failures only when Exchange is connected. It returns an
 * empty string instead of null.
 */
using Microsoft.Office.Interop.Outlook;
using ZentaNor.EmailManagement.OutlookUtilities.Logging;
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Diagnostics;
using Outlook = Microsoft.Office.Interop.Outlook;

// ReSharper disable once CheckNamespace
namespace ZentaNor.EmailManagement.OutlookUtilities
{
	internal sealed partial class OutlookUtilities : IOutlookUtilities
    {
        /// <summary>
        /// Invalid parameters yield two empty lists; recipientsLimit is passed to whichever lookup
        /// path is chosen.
        /// </summary>
        public (List<string> to, List<string> cc) GetRecipientsEmailAddresses(dynamic outlookItem, int? recipientsLimit = null, string entryIdFromRdoItem = null)
        {
            if (AreParametersValid(outlookItem))
            {
                var recipientsByProperty = this.GetRecipientsByProperty(outlookItem);

                // Only the null check on the probe matters here, since GetRecipients reads the
                // item again rather than reusing recipientsByProperty.
                return recipientsByProperty != null
                    ? GetRecipients(outlookItem, recipientsLimit)
                    : GetRecipientsByRedemption(outlookItem, recipientsLimit, entryIdFromRdoItem);
            }

            return (new List<string>(), new List<string>());
        }

        public bool IsOutlookConnectedToExchange(string entryId)
        {
            var isConnectedToExchange = false;


            var exchangeConnectionMode = GetDefaultOutlookAccountExchangeConnectionMode(entryId);

            // Online and the three cached-connected modes (full, drizzle, headers) count as
            // connected; every other mode returns false.
            if (exchangeConnectionMode == OlExchangeConnectionMode.olCachedConnectedFull
             || exchangeConnectionMode == OlExchangeConnectionMode.olCachedConnectedDrizzle
             || exchangeConnectionMode == OlExchangeConnectionMode.olCachedConnectedHeaders
             || exchangeConnectionMode == OlExchangeConnectionMode.olOnline)
            {
                isConnectedToExchange = true;
            }

            return isConnectedToExchange;
        }

        public string GetCurrentOutlookAccountEmailAddressByRedemption(string entryId)
        {
            return this.redemptionManager.GetCurrentOutlookAccountEmailAddressByRedemption(entryId);
        }

        public string GetSenderEmailAddressSafe(dynamic outlookItem, dynamic outlookItemSender = null, string entryIdFromRdo = null)
        {
            var senderEmailAddress = (string)null;

            if (AreParametersValid(outlookItem))
            {
                try
                {
                    senderEmailAddress = this.GetSenderEmailAddress(outlookItem, outlookItemSender, entryIdFromRdo);
                }
                catch (COMException ex)
                {
                    // COM errors are logged only in an Exchange-connected mode; otherwise they are
                    // dropped without logging.
                    if (IsOutlookConnectedToExchange(outlookItem.EntryID))
                    {
                        LogsHelper.Log(ex, TraceEventType.Error);
                    }
                }
                catch (Exception ex)
                {
                    LogsHelper.Log(ex, TraceEventType.Error);
                }
            }

            // A null lookup result and a caught failure both become an empty string.
            return senderEmailAddress ?? string.Empty;
        }
    }
}
