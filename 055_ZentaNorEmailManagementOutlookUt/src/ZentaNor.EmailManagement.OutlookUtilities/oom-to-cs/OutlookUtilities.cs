/*
 * Declares the internal contract for working with Outlook items through a Redemption RDO session,
 * with most members taking an item's entry ID. It covers custom properties, message ID, sender and
 * recipients, the account address, and handling of encrypted items.
 */
using Microsoft.Office.Interop.Outlook;
using Redemption;
using OMD = Microsoft.Office.Interop.Outlook;
using ItemProperties = Microsoft.Office.Interop.Outlook.ItemProperties;
using RDOExceptions = Redemption.RDOExceptions;

namespace ZentaNor.EmailManagement.OutlookUtilities
{
    #region Interface

    internal interface IRedemptionManager
    {
        /// <summary>
        /// The Outlook session is passed as a plain object rather than a typed interface.
        /// </summary>
        void Initialize(object outlookApplicationSession);
        RDOSession GetCurrentOutlookRdoSession(bool isRdoSessionForAnotherThread = true);
        string GetStringCustomProperty(string entryId, string propertyName);
        T GetCustomProperty<T>(string entryId, string propertyName);
        string GetDeletedSearchRootFolderEntryId(Redemption.RDOStore rdoStore);
        string TryGetMessageIdByRedemption(string entryId, bool forceConnectToExchangeServer);

        string GetCurrentOutlookAccountEmailAddressByRedemption(string entryId);

        RDORecipients GetRdoRecipients(string entryId);

        string GetSenderEmailAddressByPropertyByRedemption(string entryId);

        bool IsEncryptedItem(string entryId);

        /// <summary>
        /// Separate from IsEncryptedItem, this check asks whether the item is both encrypted and
        /// read-only.
        /// </summary>
        bool IsEncryptedReadOnlyItem(string entryId);

        RDOMail GetDecryptedItem(string entryId);

        /// <summary>
        /// The copy is placed in the folder named by decryptedItemsFolderName, and the method
        /// returns a string.
        /// </summary>
        string CreateDecryptedItemCopy(string entryId, string decryptedItemsFolderName,
            string primaryOutlookAccount);

        /// <summary>
        /// Removing the copy needs the store ID as well as the entry ID, plus the same folder name
        /// and account used when it was created.
        /// </summary>
        void DeleteDecryptedItemCopy(string entryId, string storeId, string decryptedItemsFolderName,
            string primaryOutlookAccount);
    }

    #endregion
}
