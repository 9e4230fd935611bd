/*
 * Private helpers that read a mail item's Entry ID, decide whether the session is connected to
 * Exchange, and ask the Redemption manager for the message ID, retrying a bounded number of times.
 * They also find which Outlook account owns an item, by email address or the default store name,
 * and read that account's Exchange connection mode. A separate path decides whether an item's user
 * properties may be changed: it rejects vault messages, then encrypted read-only items, then
 * external items.
 */
#region Using areas
using System;
using System.Diagnostics;
using Microsoft.Office.Interop.Outlook;
using ZentaNor.EmailManagement.OutlookUtilities.Logging;
#endregion Using area

namespace ZentaNor.EmailManagement.OutlookUtilities
{
    internal sealed partial class OutlookUtilities : IOutlookUtilities
    {
        /// <summary>
        /// Sometimes connection to the Exchange server may be lost, 
        /// so it may take some time to re-establish OutlookItem.EntryId value
        /// (OutlookItem.EntryId or MailItem.EntryId)
        /// This method forces connection to Exchange server and gets appropriate Entry ID (message ID)
        /// </summary>
        private string GetMessageIdByForcingConnectionToExchangeServer(dynamic outlookItem, int attemptMaxCounter)
        {
            string messageId = string.Empty;

            // The loop makes at most attemptMaxCounter Redemption calls and stops at the first
            // non-empty ID. A count of zero or less makes no call and returns an empty string.
            int counter = attemptMaxCounter;
            string entryId = outlookItem.EntryID;
            if (IsOutlookConnectedToExchange(entryId))
            {
                while (string.IsNullOrEmpty(messageId) && counter > 0)
                {
                    counter--;

                    messageId = redemptionManager.TryGetMessageIdByRedemption(entryId, true);
                }

                // The warning is logged only when the count is exactly 100. Failed runs with any
                // other count return an empty string without logging.
                if (string.IsNullOrEmpty(messageId) && counter == 0 && attemptMaxCounter == 100)
                {
                    LogsHelper.Log("Couldn't get message id by Redemption", TraceEventType.Warning);
                }
            }

            return messageId;
        }

        #region Gets default Outlook account connection mode

        private OlExchangeConnectionMode GetDefaultOutlookAccountExchangeConnectionMode(string entryId)
        {
            // This default is returned when there are no accounts, when no account name matches,
            // or when an exception is thrown.
            OlExchangeConnectionMode exchangeConnectionMode = OlExchangeConnectionMode.olCachedConnectedFull;
            try
            {
                var email = string.Empty;
                var nameSpace = oomObjectApplication.Session;
                var accounts = nameSpace?.Accounts;

                if (accounts != null)
                {
                    // Only with two or more accounts is the owning address looked up through
                    // Redemption. With one account, or an empty lookup result, the default store's
                    // display name is used instead.
                    if (accounts.Count > 1)
                    {
                        email = redemptionManager.GetCurrentOutlookAccountEmailAddressByRedemption(entryId);
                    }

                    if (string.IsNullOrEmpty(email))
                    {
                        email = nameSpace.DefaultStore.DisplayName;
                    }

                    foreach (Account outlookAccount in accounts)
                    {
                        var accountDisplayName = outlookAccount.DisplayName;
                        if (!string.IsNullOrEmpty(accountDisplayName) && 
                            accountDisplayName.Equals(email, StringComparison.OrdinalIgnoreCase))
                        {
                            exchangeConnectionMode = outlookAccount.ExchangeConnectionMode;
                            break;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Errors are logged and swallowed, so callers still receive the default mode.
                LogsHelper.Log(ex, TraceEventType.Error);
            }

            return exchangeConnectionMode;
        }

        #endregion Gets default Outlook account connection mode

        /// <summary>
        /// Determines whether user can change properties of outlook item
        /// </summary>
        private bool CanChangeUserProperties(dynamic outlookItem, string entryIdFromRdoMail = null)
        {
            // A non-empty Redemption entry ID takes precedence over the item's own EntryID.
            string entryId = string.IsNullOrEmpty(entryIdFromRdoMail) ? outlookItem.EntryID : entryIdFromRdoMail;
            bool isVaultMessage = IsVaultMessage(outlookItem);
            bool userCanChangeProperties = !isVaultMessage && !IsEncryptedReadOnlyItem(entryId);
            // Because of short-circuiting, the encrypted check runs only for non-vault items, and
            // the external check runs only if both earlier checks passed.
            return userCanChangeProperties && !IsExternalItem(outlookItem, entryId);
        }

        /// <summary>
        /// Determines Outlook item is vault message or not
        /// </summary>
        private bool IsVaultMessage(dynamic outlookItem)
        {
            bool isVaultMessage = false;

            string messageClass = outlookItem.MessageClass;

            // An empty or null MessageClass returns false without checking the MAPI property,
            // because the property check sits inside the non-empty condition.
            if (!string.IsNullOrEmpty(messageClass)
                && (messageClass.ToUpper().Contains("ENTERPRISEVAULT")
                || IsVaultPidNameMapiPropertyPresent(outlookItem)))
            {
                isVaultMessage = true;
            }

            return isVaultMessage;
        }
    }
}
