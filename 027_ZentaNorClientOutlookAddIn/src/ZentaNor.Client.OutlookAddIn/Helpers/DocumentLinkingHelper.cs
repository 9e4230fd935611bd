/*
 * Links documents that were saved from the same source item to the same location with one another,
 * through the echoing service adapter. Records are grouped by document identifier and location,
 * and within each group every saved document id is linked to all the others. Exceptions are logged
 * and not rethrown, so one failure skips all linking that remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.OutlookAddIn.Interfaces;

namespace ZentaNor.Client.OutlookAddIn.Helpers
{
	public class DocumentSaveData
	{
		public DocumentSaveData(IOutlookDocumentForSaving savedDocument, LocationModel savedLocation, string savedDocumentId)
		{
			SavedDocument = savedDocument;
			SavedLocation = savedLocation;
			SavedDocumentId = savedDocumentId;
		}

		public IOutlookDocumentForSaving SavedDocument { get; set; }

		public LocationModel SavedLocation { get; set; }

		public string SavedDocumentId { get; set; }
	}

	public class DocumentLinkingHelper : IDocumentLinkingHelper
	{
		private readonly IEchoingServiceAdapter echoingServiceAdapter;
		private readonly IExceptionLogger exceptionLogger;

		public DocumentLinkingHelper(IEchoingServiceAdapter echoingServiceAdapter, IExceptionLogger exceptionLogger)
		{
			this.echoingServiceAdapter = echoingServiceAdapter;
			this.exceptionLogger = exceptionLogger;
		}

		public void LinkSavedEmailsAndAttachments(List<DocumentSaveData> documentsSaveData)
		{
			try
			{
				var groupedData = documentsSaveData.GroupBy(
						i => new { i.SavedDocument.DocumentIdentifier, i.SavedLocation })
					.ToList();

				foreach (var documentsSaveBatch in groupedData)
				{
					foreach (var savedDocument in documentsSaveBatch)
					{
						// Excluding by reference leaves the other members. For a group A, B, C, A
						// links to [B, C], B to [A, C] and C to [A, B], so each pair is linked
						// from both sides.
						var documentsToBeLinked = documentsSaveBatch
							.Where(document => document != savedDocument)
							.Select(i => i.SavedDocumentId)
							.ToList();
						// A group with a single member yields an empty list, and no link call is
						// made for it.
						if (documentsToBeLinked.Any())
						{
							echoingServiceAdapter.LinkDocuments(savedDocument.SavedDocumentId, documentsToBeLinked);
						}
					}
				}
			}
			catch (Exception ex)
			{
				exceptionLogger.Log(ex, true, false);
			}
		}
	}
}
