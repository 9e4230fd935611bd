/*
 * Describes an Outlook item, or a document taken from one, that is queued for saving. It joins the
 * shared IDocument contract with IDisposable. It exposes the item's identity, format, creation
 * date, recipients and metadata, and returns the raw item as object. The native object can be
 * cached and cleared through a pair of methods.
 */
using Microsoft.Office.Interop.Outlook;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using System;

namespace ZentaNor.Client.OutlookAddIn
{
	public interface IOutlookDocumentForSaving : IDocument, IDisposable
	{
		string DocumentIdentifier { get; }

		bool RepresentMessageItem { get; }

		bool RepresentOutlookObject { get; }

		DocumentTypeFilterItem DocumentFormat { get; }

		DateTime? CreatetionDate { get; }

		OutlookMessageRecipientsInfo OutlookMessageRecipientsInfo { get; }

		EmailMetadata EmailMetadata { get; }

		object OutlookItem { get; }

		void CacheNativeOutlookObject();

		void ClearCachedNativeOutlookObject();

		void Delete();

		object GetMessageObject();

		bool WasMessagePreviouslySavedToOutlook();
	}
}
