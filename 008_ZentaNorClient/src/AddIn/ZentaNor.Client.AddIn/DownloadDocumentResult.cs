/*
 * Holds the outcome of one download: identifiers, the file name and local file name, cabinet,
 * version data and three state flags. Every property but VersionName is set only by a constructor.
 * A result can be built from values or copied from another result.
 */
using System;

namespace ZentaNor.Client.AddIn
{
	public class DownloadDocumentResult
	{
		public string Identifier { get; private set; }
		public string FileName { get; private set; }
		public string LocalFileName { get; private set; }
		public string CabinetId { get; private set; }
		public Int32? Version { get; private set; }
		public string VersionLabel { get; private set; }
		public bool IsAlreadyOpened { get; private set; }
		/// <summary>
		/// When true, DownloadWorker puts the same request back in its queue after processing.
		/// </summary>
		public bool IsAlreadyDownloading { get; private set; }
		public bool IsDownloaded { get; private set; }
		public string VersionName { get; set; }

		/// <summary>
		/// The defaults describe a fresh, successful download: IsDownloaded is true and both
		/// "already" flags are false. Omitted optional values stay null.
		/// </summary>
		public DownloadDocumentResult(
			string identifier,
			string fileName,
			string localFileName,
			string cabinetId = null,
			Int32? version = null,
			bool isAlreadyOpened = false,
			bool isAlreadyDownloading = false,
			bool isDownloaded = true,
			string versionName = null,
			string versionLabel = null)
		{
			FileName = fileName;
			LocalFileName = localFileName;
			Identifier = identifier;
			CabinetId = cabinetId;
			Version = version;
			VersionLabel = versionLabel;
			IsAlreadyOpened = isAlreadyOpened;
			IsAlreadyDownloading = isAlreadyDownloading;
			IsDownloaded = isDownloaded;
			VersionName = versionName;
		}

		/// <summary>
		/// Copies all ten properties from the given result, which must not be null.
		/// </summary>
		public DownloadDocumentResult(DownloadDocumentResult downloadDocumentResult)
		{
			FileName = downloadDocumentResult.FileName;
			LocalFileName = downloadDocumentResult.LocalFileName;
			Identifier = downloadDocumentResult.Identifier;
			CabinetId = downloadDocumentResult.CabinetId;
			Version = downloadDocumentResult.Version;
			VersionLabel = downloadDocumentResult.VersionLabel;
			IsAlreadyOpened = downloadDocumentResult.IsAlreadyOpened;
			IsAlreadyDownloading = downloadDocumentResult.IsAlreadyDownloading;
			IsDownloaded = downloadDocumentResult.IsDownloaded;
			VersionName = downloadDocumentResult.VersionName;
		}
	}
}
