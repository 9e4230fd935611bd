// Stand-in for the Word object model (Microsoft.Office.Interop.Word): the interfaces and enums that the ZentaNor code
// uses, with no logic of Word. _Application, _Document, Window, Windows and WdWindowState are declared by the first
// commit itself and are left out here: a member that hands one of them back is typed dynamic. The interfaces whose
// methods the code calls with ref or left-out arguments are COM imports, as in Word's own assembly.
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Word
{
	/// <summary>
	/// Declares the Word interfaces and enums that the program compiles against; its one class acts
	/// as a Word with no document open, so calls that need or make a document throw a COMException
	/// or give null.
	/// </summary>
	[ComImport, Guid("7D1C6C0E-3F7B-4E52-9A53-5C2B1E0D4A01"), CoClass(typeof(ApplicationClass))]
	public interface Application
	{
		string Name { get; }
		string Version { get; }
		bool Visible { get; set; }
		WdAlertLevel DisplayAlerts { get; set; }
		Documents Documents { get; }
		Document ActiveDocument { get; }
		Options Options { get; }
		CommandBars CommandBars { get; }
		void Activate();
		object Run(string MacroName);
		Document CompareDocuments(Document OriginalDocument, Document RevisedDocument, WdCompareDestination Destination = WdCompareDestination.wdCompareDestinationNew,
			WdGranularity Granularity = WdGranularity.wdGranularityWordLevel, bool CompareFormatting = true, bool CompareCaseChanges = true, bool CompareWhitespace = true,
			bool CompareTables = true, bool CompareHeaders = true, bool CompareFootnotes = true, bool CompareTextboxes = true, bool CompareFields = true,
			bool CompareComments = true, bool CompareMoves = true, string RevisedAuthor = "", bool IgnoreAllComparisonWarnings = false);
		void Quit([Optional] ref object SaveChanges, [Optional] ref object OriginalFormat, [Optional] ref object RouteDocument);
	}

	// Word's application object (what `new Application()` makes): a Word that is running with no document open.
	public class ApplicationClass : Application
	{
		private readonly DocumentsClass documents = new DocumentsClass();

		public string Name => "Microsoft Word";
		/// <summary>
		/// A fixed value in this stub, where Word reports the version that is installed.
		/// </summary>
		public string Version => "16.0";
		public bool Visible { get; set; }
		public WdAlertLevel DisplayAlerts { get; set; }
		public Documents Documents => documents;
		/// <summary>
		/// Null in this stub, unlike Word, which throws a COMException when no document is open.
		/// </summary>
		public Document ActiveDocument => null;
		/// <summary>
		/// Null here, where Word hands back its Options object.
		/// </summary>
		public Options Options => null;
		public CommandBars CommandBars { get; } = new CommandBarsClass();
		public void Activate() { }
		/// <summary>
		/// Runs nothing and gives null, unlike Word, which runs the named macro.
		/// </summary>
		public object Run(string MacroName) => null;
		/// <summary>
		/// Always throws a COMException here, where Word compares the two documents and hands back
		/// the result.
		/// </summary>
		public Document CompareDocuments(Document OriginalDocument, Document RevisedDocument, WdCompareDestination Destination, WdGranularity Granularity,
			bool CompareFormatting, bool CompareCaseChanges, bool CompareWhitespace, bool CompareTables, bool CompareHeaders, bool CompareFootnotes,
			bool CompareTextboxes, bool CompareFields, bool CompareComments, bool CompareMoves, string RevisedAuthor, bool IgnoreAllComparisonWarnings)
			=> throw new COMException("There is no document to compare.");
		/// <summary>
		/// Does nothing in this stub, unlike Word, which quits.
		/// </summary>
		public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument) { }

		private class DocumentsClass : Documents
		{
			public int Count => 0;
			public IEnumerator GetEnumerator() => Array.Empty<Document>().GetEnumerator();
			/// <summary>
			/// Throws a COMException for every file name, even one that exists, unlike Word, which
			/// opens the file.
			/// </summary>
			public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles, ref object PasswordDocument,
				ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument, ref object WritePasswordTemplate, ref object Format,
				ref object Encoding, ref object Visible, ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog,
				ref object XMLTransform) => throw new COMException("The file could not be found: " + FileName);
			/// <summary>
			/// Always throws here, where Word creates a new document.
			/// </summary>
			public Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible)
				=> throw new COMException("No document can be created.");
		}
	}

	[ComImport, Guid("7D1C6C0E-3F7B-4E52-9A53-5C2B1E0D4A02")]
	public interface Documents : IEnumerable
	{
		int Count { get; }
		Document Open(ref object FileName, [Optional] ref object ConfirmConversions, [Optional] ref object ReadOnly, [Optional] ref object AddToRecentFiles,
			[Optional] ref object PasswordDocument, [Optional] ref object PasswordTemplate, [Optional] ref object Revert, [Optional] ref object WritePasswordDocument,
			[Optional] ref object WritePasswordTemplate, [Optional] ref object Format, [Optional] ref object Encoding, [Optional] ref object Visible,
			[Optional] ref object OpenAndRepair, [Optional] ref object DocumentDirection, [Optional] ref object NoEncodingDialog, [Optional] ref object XMLTransform);
		Document Add([Optional] ref object Template, [Optional] ref object NewTemplate, [Optional] ref object DocumentType, [Optional] ref object Visible);
	}

	[ComImport, Guid("7D1C6C0E-3F7B-4E52-9A53-5C2B1E0D4A03")]
	public interface Document
	{
		string Name { get; }
		string FullName { get; }
		string Path { get; }
		bool Saved { get; set; }
		bool ReadOnly { get; }
		bool EmbedTrueTypeFonts { get; set; }
		Application Application { get; }
		Fields Fields { get; }
		Sections Sections { get; }
		Revisions Revisions { get; }
		dynamic ActiveWindow { get; }
		void Activate();
		void Save();
		void SaveAs2([Optional] ref object FileName, [Optional] ref object FileFormat);
		void Close([Optional] ref object SaveChanges, [Optional] ref object OriginalFormat, [Optional] ref object RouteDocument);
		void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat, [Optional] bool OpenAfterExport,
			[Optional] WdExportOptimizeFor OptimizeFor, [Optional] WdExportRange Range,
			[Optional] int From, [Optional] int To, [Optional] WdExportItem Item, [Optional] bool IncludeDocProperties, [Optional] bool KeepIRM,
			[Optional] WdExportCreateBookmarks CreateBookmarks, [Optional] bool DocStructureTags,
			[Optional] bool BitmapMissingFonts, [Optional] bool UseISO19005_1, [Optional] ref object FixedFormatExtClassPtr);
	}

	public interface Options
	{
		bool WarnBeforeSavingPrintingSendingMarkup { get; set; }
		[IndexerName("DefaultFilePath")] string this[WdDefaultFilePath Path] { get; set; }
	}

	public interface Range
	{
		string Text { get; set; }
		Fields Fields { get; }
	}

	public interface Section
	{
		HeadersFooters Headers { get; }
		HeadersFooters Footers { get; }
	}

	public interface Sections : IEnumerable { }

	public interface HeadersFooters : IEnumerable { }

	public interface HeaderFooter
	{
		Range Range { get; }
	}

	public interface Field
	{
		WdFieldType Type { get; }
		Range Result { get; }
	}

	public interface Fields : IEnumerable { }

	public interface Revisions : IEnumerable
	{
		int Count { get; }
	}

	public enum WdAlertLevel { wdAlertsNone = 0 }
	public enum WdCompareDestination { wdCompareDestinationNew = 2 }
	public enum WdDefaultFilePath { wdDocumentsPath = 0 }
	public enum WdExportCreateBookmarks { wdExportCreateNoBookmarks = 0 }
	public enum WdExportFormat { wdExportFormatPDF = 17 }
	public enum WdExportItem { wdExportDocumentContent = 0, wdExportDocumentWithMarkup = 7 }
	public enum WdExportOptimizeFor { wdExportOptimizeForPrint = 0 }
	public enum WdExportRange { wdExportAllDocument = 0 }
	public enum WdFieldType { wdFieldFileName = 29 }
	public enum WdGranularity { wdGranularityCharLevel = 0, wdGranularityWordLevel = 1 }
	public enum WdSaveOptions { wdDoNotSaveChanges = 0 }
	public enum WdSaveFormat
	{
		wdFormatDocument = 0, wdFormatTemplate = 1, wdFormatRTF = 6, wdFormatXMLDocument = 12, wdFormatXMLDocumentMacroEnabled = 13,
		wdFormatXMLTemplate = 14, wdFormatXMLTemplateMacroEnabled = 15, wdFormatPDF = 17, wdFormatOpenDocumentText = 23
	}
}
