/*
 * Resolves the sender SMTP address of an Outlook item, reads an item's transport header text,
 * splits a header value out of a line, and passes the encryption and decrypted-copy operations to
 * the redemptionManager field. Both sender lookups first check through
 * IsOutlookConnectedToExchange that the item is in an Exchange store.
 * GetSenderEmailAddressByProperty tries Redemption before the Outlook object model. Failures in
 * the header and property reads are logged and come back as an empty string.
 */
using ZentaNor.EmailManagement.OutlookUtilities.Logging;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace ZentaNor.EmailManagement.OutlookUtilities
{
    using System;
    using System.Diagnostics;
    using Office = Microsoft.Office.Core;
    using Redemption;
    using System.Reflection;
    using System.Linq;

    internal sealed partial class OutlookUtilities : IOutlookUtilities
    {
        /// <summary>
        /// Returns the Exchange user's primary SMTP address only when the item's store is connected
        /// to Exchange and the sender is an Exchange mailbox or remote user whose Exchange user
        /// resolves; any other case returns an empty string. A non-null outlookItemSender takes
        /// precedence over the item's own Sender.
        /// </summary>
        private string GetSenderEmailAddressForExchangeFormattedEmailType(dynamic outlookItem, dynamic outlookItemSender)
        {
            string emailAddress = string.Empty;

            dynamic sender = outlookItemSender ?? outlookItem.Sender;

            if (IsOutlookConnectedToExchange(outlookItem.EntryId) && sender != null)
            {
                const int AddressEntityTypeExchangeMailbox = 0;
                const int AddressEntityTypeExchangeRemoteUser = 5;
                if (
                    AddressEntityTypeExchangeMailbox == (int)sender.AddressEntryUserType ||
                    AddressEntityTypeExchangeRemoteUser == (int)sender.AddressEntryUserType)
                {
                    dynamic exchUser = sender.GetExchangeUser();

                    if (exchUser != null)
                    {
                        emailAddress = exchUser.PrimarySmtpAddress;
                    }
                }
            }

            return emailAddress;
        }

        public string GetHeaders(Outlook.PropertyAccessor propertyAccessor)
        {
            var headers = string.Empty;

            try
            {
                // The tag is the MAPI transport message headers property; the 001E suffix marks it
                // as a string type.
                headers = (string)propertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x007D001E");
            }
            catch (Exception exception)
            {
                // Errors are logged and an empty string is returned, the same result as an item
                // that has no headers.
                LogsHelper.Log(exception, TraceEventType.Error);
            }
            return headers;
        }

        public string GetSpecificHeaderValue(string line)
        {
            string newSplit = null;
            // Splitting into at most two parts keeps later colons in the value, so "Received: from
            // a:b" yields "from a:b"; a line with no colon yields null.
            string[] splits = line.Split(new[] { ':' }, 2);

            if (splits.Length == 2)
            {
                newSplit = splits[1].Trim();
            }

            return newSplit;
        }

        public string GetDeletedSearchRootFolderEntryId(RDOStore rdoStore)
        {
            return redemptionManager.GetDeletedSearchRootFolderEntryId(rdoStore);
        }

        public bool IsEncryptedItem(string entryId)
        {
            return redemptionManager.IsEncryptedItem(entryId);
        }

        public bool IsEncryptedReadOnlyItem(string entryId)
        {
            return redemptionManager.IsEncryptedReadOnlyItem(entryId);
        }

        public RDOMail GetDecryptedItem(string entryId)
        {
            return redemptionManager.GetDecryptedItem(entryId);
        }

        public string CreateDecryptedItemCopy(string entryId, string decryptedItemsFolderName)
        {
            // The copy is made for the main account whose address is read from
            // oomObjectApplication, and DeleteDecryptedItemCopy passes the same account.
            return redemptionManager.CreateDecryptedItemCopy(entryId, decryptedItemsFolderName, GetMainOutlookAccountEmail(oomObjectApplication));

        }

        public void DeleteDecryptedItemCopy(string entryId, string storeId, string decryptedItemsFolderName)
        {
            redemptionManager.DeleteDecryptedItemCopy(entryId, storeId, decryptedItemsFolderName, GetMainOutlookAccountEmail(oomObjectApplication));
        }

        private bool IsEmailAddressInCorrectFormat(string emailAddress)
        {
            // Only checks that the string is non-empty and contains '@'.
            return !string.IsNullOrEmpty(emailAddress) && emailAddress.Contains("@");
        }

        /// <summary>
        /// When entryIdFromRdo is given it is used in place of the item's EntryID. Redemption is
        /// queried first for Exchange or encrypted items. Exceptions are logged at Information
        /// level, and whatever address was found before the failure, possibly empty, is returned.
        /// </summary>
        private string GetSenderEmailAddressByProperty(dynamic outlookItem, dynamic outlookItemSender, string entryIdFromRdo = null)
        {
            string emailAddress = string.Empty;
            try
            {
                string entryIdOriginal = entryIdFromRdo ?? outlookItem.EntryID;
                if (IsOutlookConnectedToExchange(entryIdOriginal) || IsEncryptedItem(entryIdOriginal))
                {
                    emailAddress = redemptionManager.GetSenderEmailAddressByPropertyByRedemption(entryIdOriginal);
                    dynamic sender = outlookItemSender ?? outlookItem.Sender;

                    // The object-model fallback runs only when no RDO entry ID was supplied, so
                    // callers that pass one get the Redemption result alone.
                    if (string.IsNullOrEmpty(emailAddress) && ShouldMoveWithOomApproach(entryIdFromRdo) && sender != null)
                    {
                        emailAddress = sender.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x39FE001E") as string;
                    }
                }
            }
            catch (Exception ex)
            {
                LogsHelper.Log(ex, TraceEventType.Information);
            }

            return emailAddress;
        }

        private bool ShouldMoveWithOomApproach(string entryIdFromRdo)
        {
            // A null RDO entry ID marks the call as coming through the Outlook object model.
            return entryIdFromRdo == null;
        }
    }
}
