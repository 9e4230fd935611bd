using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using IO = System.IO;

namespace ZentaNor.EmailManagement.OutlookUtilities
{
    /// <summary>
    /// Items are typed as object so any Outlook item kind can be passed, and many members also take
    /// an optional entry ID as a second way to reach the item.
    /// </summary>
    public interface IOutlookUtilities
    {
        void Initialize(Application application);

        /// <summary>
        /// Get the Outlook Redemption RDO session.
        /// </summary>
        Redemption.RDOSession GetCurrentOutlookRdoSession(bool isRdoSessionForAnotherThread = true);

        /// <summary>
        /// Sets/Creates a custom property on an outlook item.
        /// </summary>
        /// <param name="name">The new property name.</param>
        /// <param name="value">The value of the new property.</param>
        /// <param name="type">The new property type.</param>
        bool SetCustomProperty(object outlookItem, string name, object value, OlUserPropertyType type,
            bool saveItem = true, bool overrideExistingValue = false, string entryIdFromRdoMail = null);

        string GetStringCustomProperty(object outlookItem, string propertyName, string entryId = null);

        /// <summary>
        /// Gets the value of an outlook custom property.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        T GetCustomProperty<T>(object outlookItem, string propertyName, string entryId = null);

        /// <summary>
        /// Deletes a custom property from an outlook item.
        /// </summary>
        /// <param name="name">The property name.</param>
        bool DeleteCustomProperty(object outlookItem, string name, bool saveItem = true,
            string entryIdFromRdoMail = null);

        /// <summary>
        /// Unlike the set and delete methods, saveItem defaults to false here, so changes stay
        /// unsaved unless the caller saves or passes true.
        /// </summary>
        void ClearCustomProperties(object outlookItem, bool saveItem = false);

        /// <summary>
        /// Sets/Creates a custom property on an outlook item.
        /// </summary>
        /// <param name="schemaName">The new property name.</param>
        /// <param name="value">The value of the new property.</param>
        bool SetMapiCustomProperty(object outlookItem, string schemaName, object value,
            bool saveItem = true, bool overrideExistingValue = false, string entryIdFromRdoMail = null);

        T GetMapiCustomProperty<T>(object outlookItem, string schemaName, string entryId = null);

        /// <summary>
        /// Deletes a custom property from an outlook item.
        /// </summary>
        /// <param name="schemaName">The property name.</param>
        bool DeleteMapiCustomProperty(object outlookItem, string schemaName, bool saveItem = true, string entryId = null);

        void CopyMapiCustomProperties(object sourceItem, object destinationItem, IEnumerable<string> schemaNames,
            bool saveItem = true);

        /// <summary>
        /// attemptMaxCounter caps the number of tries; callers that omit it get 100.
        /// </summary>
        string GetMessageId(object outlookItem, int attemptMaxCounter = 100);

        (List<string> to, List<string> cc) GetRecipientsEmailAddresses(object outlookItem, int? recipientsLimit = default,
        string entryIdFromRdoItem = null);

        bool IsOutlookConnectedToExchange(string entryId);

        /// <summary>
        /// Extracting the current Outlook account e-mail address.
        /// </summary>
        string GetCurrentOutlookAccountEmailAddressByRedemption(string entryId);

        string GetSenderEmailAddressSafe(object outlookItem, object outlookItemSender = null, string entryIdFromRdo = null);

        /// <summary>
        /// This takes the item's PropertyAccessor rather than the item, so the caller obtains that
        /// accessor and keeps ownership of it.
        /// </summary>
        string GetHeaders(PropertyAccessor propertyAccessor);

        /// <summary>
        /// This works on one header line already split out by the caller, not on the whole header
        /// block.
        /// </summary>
        string GetSpecificHeaderValue(string line);

        string GetDeletedSearchRootFolderEntryId(Redemption.RDOStore rdoStore);

        /// <summary>
        /// The encryption members are keyed by entry ID alone, so they can be called without
        /// holding an item object.
        /// </summary>
        bool IsEncryptedItem(string entryId);

        Redemption.RDOMail GetDecryptedItem(string entryId);

        string CreateDecryptedItemCopy(string entryId, string decryptedItemsFolderName);

        /// <summary>
        /// This needs the store ID as well as the entry ID, and decryptedItemsFolderName should
        /// name the folder used when the copy was created.
        /// </summary>
        void DeleteDecryptedItemCopy(string entryId, string storeId,string decryptedItemsFolderName);

    }

    /// <summary>
    /// Callers get IOutlookUtilities through this factory, so they depend on the interface rather
    /// than on a concrete type.
    /// </summary>
    public interface IOutlookUtilitiesFactory
    {
        IOutlookUtilities OutlookUtilitiesInstance { get; }
    }
}
