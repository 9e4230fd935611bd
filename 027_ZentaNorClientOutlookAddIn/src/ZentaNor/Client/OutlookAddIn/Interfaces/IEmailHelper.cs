/*
 * Gathers helpers that work on Outlook items, taking each item as object so any item type can be
 * passed. They cover address suggestions from recipients, saving and EML export, entry ids, hidden
 * folders, attachments and custom user properties. Redemption types (RDOMail, RDOFolder, RDOStore)
 * appear beside the Outlook interop types.
 */
using Microsoft.Office.Interop.Outlook;
using ZentaNor.Client.Common.Contracts.Models;
using Redemption;
using System;
using System.Collections.Generic;

namespace ZentaNor.Client.OutlookAddIn.Interfaces
{
	public interface IEmailHelper
	{
		/// <summary>
		/// isIncoming is optional and nullable, so null is a third case, separate from true and
		/// false.
		/// </summary>
		string GetFirstSuggestedEmailAddressFromOutlookDocument(OutlookMessageRecipientsInfo messageRecipientsInfo, bool? isIncoming = null);

		List<string> GetSuggestedEmailAddressesFromOutlookDocument(OutlookMessageRecipientsInfo messageRecipientsInfo, bool? isIncoming = null);

		void SaveMessageItem(object item);

		bool SaveMessageBodyAsEml(object item, string filePath);

		bool SaveRdoMessageBodyAsEml(RDOMail item, string filePath);

		Microsoft.Office.Interop.Outlook.MAPIFolder GetSaveSentMessageFolder(object item);

		string GetEntryId(object item);

		bool IsRecentlySentItem(object outlookItem);

		RDOFolder GetOrCreateHiddenFolder(string folderName, RDOStore store);

		bool SetNdItemIdForNewEmail(object outlookItem, string ndItemId);

		bool IsOutlookMessageExtension(string fileName);

		object ExtractMailObjectFromAttachment(string attachmentFileName, Action<string> saveToFileAction);

		List<AttachmentInfo> GetAttachments(object outlookItem, bool isEncrypted);

		string TryGetAttachmentName(Microsoft.Office.Interop.Outlook.Attachment attachment);

		UserProperties GetUserPropertiesCollection(object item);

		UserProperty GetCustomUserPropertyFromMail(object mailItem, string propertyName);

		/// <summary>
		/// The two Add methods differ only in the value type they store, and each returns a
		/// UserProperty.
		/// </summary>
		UserProperty AddBooleanCustomUserPropertyToCollection(UserProperties userProperties, string propertyName, bool value);

		UserProperty AddStringCustomUserPropertyToCollection(UserProperties userProperties, string propertyName, string value);
	}
}
