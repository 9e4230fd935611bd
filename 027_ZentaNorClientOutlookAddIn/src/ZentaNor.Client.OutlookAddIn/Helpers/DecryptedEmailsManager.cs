/*
 * Keeps one decrypted copy of each encrypted Outlook item and shares it between callers with a
 * reference count. GetDecryptedEmailCopy creates or reuses the copy in a hidden folder and adds
 * one to its count. Each such call should be matched by ReleaseDecryptedEmailCopy, which deletes
 * the copy once the count falls to zero. A single lock serializes all access to the map.
 */
using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.OutlookAddIn.Interfaces;
using ZentaNor.EmailManagement.OutlookUtilities;

namespace ZentaNor.Client.OutlookAddIn.Helpers
{
	public partial class DecryptedEmailsManager: IDecryptedEmailsManager
	{
		private const string DecryptedItemsHiddenFolder = "renviDexSMimeDecryptedItems";
		private readonly IMarshalWrapper marshalWrapper;
		private readonly IOutlookUtilities outlookUtilities;
		/// <summary>
		/// Guards copiesMap and the counts, so concurrent calls cannot create the same copy twice
		/// or delete a copy still in use.
		/// </summary>
		private readonly object syncObject = new object();
		/// <summary>
		/// Keyed by the original item's entry id; each value holds the copy's entry id, its store
		/// id and the count.
		/// </summary>
		private readonly Dictionary<string, CopiedItemDescription> copiesMap;

		public DecryptedEmailsManager(IOutlookUtilitiesFactory outlookUtilitiesFactory, IMarshalWrapper marshalWrapper)
		{
			this.marshalWrapper = marshalWrapper;
			this.outlookUtilities = outlookUtilitiesFactory.OutlookUtilitiesInstance;
			copiesMap = new Dictionary<string, CopiedItemDescription>();
		}

		public object GetDecryptedEmailCopy(string entryId)
		{
			lock (syncObject)
			{
				// Because of short-circuiting, an id already in the map skips the encryption
				// check. An unmapped item that is not encrypted leaves the description null, so
				// null is returned and nothing is counted.
				if (!copiesMap.TryGetValue(entryId, out var copiedItemDescription) && outlookUtilities.IsEncryptedItem(entryId))
				{
					var newEmailEntryId = outlookUtilities.CreateDecryptedItemCopy(entryId, DecryptedItemsHiddenFolder);
					// The store id is kept because deleting the copy later needs it.
					var storeId = GetMessageStore(newEmailEntryId);
					copiedItemDescription = new CopiedItemDescription
					{
						EntryId = newEmailEntryId,
						StoreId = storeId,
						ReferenceCount = 0
					};
					copiesMap[entryId] = copiedItemDescription;
				}
				if (copiedItemDescription != null)
				{
					copiedItemDescription.ReferenceCount++;
				}

				return copiedItemDescription != null ? OutlookApplicationHelper.GetOutlookItemByEntryId(copiedItemDescription.EntryId) : null;
			}
		}

		public void ReleaseDecryptedEmailCopy(string originalEntryId)
		{
			lock (syncObject)
			{
				if (copiesMap.TryGetValue(originalEntryId, out var copyDescription))
				{
					// For example, two gets raise the count to 2, the first release drops it to 1,
					// and the second deletes the copy; a later get makes a new copy. Releasing an
					// unknown id does nothing.
					if (--copyDescription.ReferenceCount <= 0)
					{
						outlookUtilities.DeleteDecryptedItemCopy(copyDescription.EntryId, copyDescription.StoreId, DecryptedItemsHiddenFolder);
						copiesMap.Remove(originalEntryId);
					}
				}
			}
		}

		private string GetMessageStore(string emailEntryId)
		{
			// Each COM object is added as soon as it is obtained, so the finally block releases
			// whatever was acquired even if a later step throws.
			var comObjectsToDelete = new List<object>();
			try
			{
				var rdoSession = outlookUtilities.GetCurrentOutlookRdoSession();
				comObjectsToDelete.Add(rdoSession);
				var rdoMessage = rdoSession.GetMessageFromID(emailEntryId);
				comObjectsToDelete.Add(rdoMessage);
				var rdoStore = rdoMessage.Store;
				comObjectsToDelete.Add(rdoStore);


				// The store id is read before the finally block releases the store object.
				return rdoStore.EntryID;
			}
			finally
			{
				marshalWrapper.ReleaseComObjects(comObjectsToDelete);
			}
		}

		private class CopiedItemDescription
		{
			public string EntryId { get; set; }
			public string StoreId { get; set; }
			public int ReferenceCount { get; set; }
		}
	}
}
