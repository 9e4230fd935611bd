/*
 * Describes one request to download a stored document version. It carries the version info, where
 * the obtain process started, the obtain mode (Normal by default) and a flag set at construction.
 * DownloadWorker uses AreEqual to find matching requests in flight or queued.
 */
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
namespace ZentaNor.Client.AddIn
{
	public class DownloadDocumentRequest
	{
		private readonly StorageItemVersionInfo document;

		public StorageItemVersionInfo Document
		{
			get
			{
				return document;
			}
		}

		public ObtainDocumentMode ObtainDocumentMode { get; set; }

		public ObtainProcessInitializedPlace ObtainProcessInitializedPlace { get; set; }

		public bool IsCreatedFormIndependentProcess { get; private set; }

		public DownloadDocumentRequest(StorageItemVersionInfo document, ObtainProcessInitializedPlace obtainProcessInitializedPlace, bool isCreatedFormIndependentProcess = false)
		{
			this.document = document;
			ObtainDocumentMode = ObtainDocumentMode.Normal;
			ObtainProcessInitializedPlace = obtainProcessInitializedPlace;
			IsCreatedFormIndependentProcess = isCreatedFormIndependentProcess;
		}

		public bool AreEqual(DownloadDocumentRequest other)
		{
			if (other == null)
			{
				return false;
			}
			// A request without a document never equals another, even one that also lacks a
			// document.
			if (Document == null)
			{
				return false;
			}
			if (DocumentId != other.DocumentId)
			{
				return false;
			}

			// Reached only when the ids match; then the version numbers decide.
			return Document != null && other.Document != null && Document.VersionNumber == other.Document.VersionNumber;
		}

		/// <summary>
		/// Virtual, so subclasses can change the identity that AreEqual compares. The base reads
		/// Document.StorageItem.Id, so both must be non-null.
		/// </summary>
		protected virtual string DocumentId
		{
			get
			{
				return Document.StorageItem.Id;
			}
		}
	}
}
