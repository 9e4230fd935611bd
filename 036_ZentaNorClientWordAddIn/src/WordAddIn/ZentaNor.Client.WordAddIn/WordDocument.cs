/*
 * Wraps one Word document for the shared Office document code. It maps the document's state (new,
 * read-only, changed, file name) onto Word's own properties, and runs each COM call through
 * ComRetryLaterInterceptionBehavior.Retry. Saving to an export format writes a fixed-format copy
 * and then opens that copy; other formats use SaveAs2. Stamps, the MRU list, reopening, content
 * protection and protected view get fixed answers or do nothing here.
 */
using System;
using System.IO;
using Microsoft.Office.Interop.Word;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Properties;

namespace ZentaNor.Client.WordAddIn
{
	/// <summary>
	/// A document open in Word, as the add-in saves, exports, titles and closes it.
	/// </summary>
	public class WordDocument : BaseOfficeDocument, IOfficeDocument
	{
		/// <summary>
		/// The Office command id that OpenStandardSaveDialog runs through ExecuteMso.
		/// </summary>
		private const string FileSaveAsCommand = "FileSaveAs";

		private readonly Document document;
		private readonly FileNameFormatTemplateHelper fileNameFormatTemplateHelper;

		public WordDocument(Document document, IExceptionLogger exceptionLogger, IProcessesHelper processesHelper,
			FileNameFormatTemplateHelper fileNameFormatTemplateHelper, CompareDocumentsData compareDocumentsData)
			: base(document, exceptionLogger, processesHelper)
		{
			this.document = document;
			this.fileNameFormatTemplateHelper = fileNameFormatTemplateHelper;
			CompareDocumentsData = compareDocumentsData;
		}

		public event EventHandler<NDPageSettingsConflictEventArgs> PageSettingsConflict;

		/// <summary>
		/// A document that was never saved to disk has an empty Path.
		/// </summary>
		public override bool IsNew => string.IsNullOrEmpty(document.Path);

		/// <summary>
		/// The read-only state and the file name come from Word, and their setters throw.
		/// </summary>
		public override bool IsReadOnly
		{
			get => document.ReadOnly;
			protected set => throw new InvalidOperationException();
		}

		/// <summary>
		/// Setting HasChanges to false sets Word's Saved flag to true.
		/// </summary>
		public override bool HasChanges
		{
			get => !document.Saved;
			set => document.Saved = !value;
		}

		public override string FileName
		{
			get => document.FullName;
			protected set => throw new InvalidOperationException();
		}

		public override bool HasContentProtection => false;

		public bool IsOpenedInProtectedView => false;

		public bool IsConvertedFromFormat97 => false;

		public CompareDocumentsData CompareDocumentsData { get; }

		public override void Save()
			=> ComRetryLaterInterceptionBehavior.Retry(() => document.Save());

		public override void SaveAs(string fileName, DocumentTypeFilterItem fileFormat, BookmarksType? bookmarksType)
		{
			// After an export, OpenExportedDocumentSafe opens the exported file; other formats are
			// saved with no further step.
			SaveDocumentWithoutReopening(fileName, fileFormat);
			if (fileFormat?.IsExport == true)
			{
				OpenExportedDocumentSafe(fileName);
			}
		}

		public void SaveDocumentWithoutReopening(string fileName, DocumentTypeFilterItem fileFormat)
		{
			// Export formats go to ExportAsFixedFormat, with SaveAsType cast to WdExportFormat,
			// OpenAfterExport set to false and the whole document as the range. The return keeps
			// SaveAs2 from also running.
			if (fileFormat?.IsExport == true)
			{
				object missing = Type.Missing;
				ComRetryLaterInterceptionBehavior.Retry(() => document.ExportAsFixedFormat(fileName, (WdExportFormat)fileFormat.SaveAsType,
					false, WdExportOptimizeFor.wdExportOptimizeForPrint, WdExportRange.wdExportAllDocument, 0, 0, WdExportItem.wdExportDocumentContent,
					true, true, WdExportCreateBookmarks.wdExportCreateNoBookmarks, true, true, false, ref missing));
				return;
			}

			object name = fileName;
			// A null format leaves the format argument missing, so Word chooses the format itself.
			object format = fileFormat?.SaveAsType ?? Type.Missing;
			ComRetryLaterInterceptionBehavior.Retry(() => document.SaveAs2(ref name, ref format));
		}

		public override void ReopenDocumentIfExported(string fileName, DocumentTypeFilterItem fileFormat)
		{
		}

		public override void Activate()
			=> ComRetryLaterInterceptionBehavior.Retry(() => document.Activate());

		public override void SetStamp(StampInfo stampInfo)
		{
		}

		public override void Close()
		{
			// Closes without saving, so any unsaved changes are discarded.
			object saveChanges = WdSaveOptions.wdDoNotSaveChanges;
			object missing = Type.Missing;
			ComRetryLaterInterceptionBehavior.Retry(() => document.Close(ref saveChanges, ref missing, ref missing));
		}

		public void SetTitle(string name, string identifier, string versionLabel)
		{
			// In the template, placeholder 0 is the name, 1 the identifier and 2 the version
			// label. A read-only document gets " {3}" appended, which is filled with the read-only
			// marker. Example: the template "{0} - {2}" becomes "{0} - {2} {3}" for a read-only
			// document.
			var titleFormat = fileNameFormatTemplateHelper.GetApplicationTitleTemplate();
			if (IsReadOnly)
			{
				titleFormat += " {3}";
			}

			SetTitle(string.Format(titleFormat, name, identifier, versionLabel, Resources.ReadOnlyMarker));
		}

		public void SetTitle(string title)
			=> ComRetryLaterInterceptionBehavior.Retry(() => document.ActiveWindow.Caption = title);

		public void DeleteFromMru()
		{
		}

		/// <summary>
		/// Never reports a conflict; the current position simply echoes the setting.
		/// </summary>
		public bool HasStampLocationConflict(StampLocation stampPositionInSettings, out StampLocation currentPosition, out bool hasInvalidStampPosition)
		{
			currentPosition = stampPositionInSettings;
			hasInvalidStampPosition = false;
			return false;
		}

		public bool OpenStandardSaveDialog()
		{
			// Activates the document first so that Word's Save As dialog opens for it; the method
			// always returns false.
			Activate();
			ComRetryLaterInterceptionBehavior.Retry(() => document.Application.CommandBars.ExecuteMso(FileSaveAsCommand));
			return false;
		}

		public bool IsInVisibleMode()
			=> ComRetryLaterInterceptionBehavior.Retry(() => (bool)document.ActiveWindow.Visible);

		public bool Copy(string filePath)
		{
			try
			{
				// Copies the file on disk at FileName and overwrites any existing target, so
				// unsaved edits are not in the copy; any failure is logged and answered with
				// false.
				File.Copy(FileName, filePath, true);
				return true;
			}
			catch (Exception ex)
			{
				ExceptionLogger.Log(ex, true);
				return false;
			}
		}
	}
}
