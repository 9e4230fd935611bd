// Stand-in for the PowerPoint object model (Microsoft.Office.Interop.PowerPoint): the interfaces and enums that the
// ZentaNor code uses, with no logic of PowerPoint. The variant left out with Type.Missing defaults to null (it binds under Mono).
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
	[ComImport, Guid("5A4F3C21-9D7E-4B86-A1C2-7E3D0B9F6C01")]
	public interface Application
	{
		string Version { get; }
		Presentation ActivePresentation { get; }
		MsoTriState Visible { get; set; }
		Presentations Presentations { get; }
		CommandBars CommandBars { get; }
		void Activate();
		void Quit();
	}

	[ComImport, Guid("5A4F3C21-9D7E-4B86-A1C2-7E3D0B9F6C02")]
	public interface Presentations : IEnumerable
	{
		int Count { get; }
		Presentation Open(string FileName, [Optional] MsoTriState ReadOnly, [Optional] MsoTriState Untitled,
			[Optional] MsoTriState WithWindow);
	}

	[ComImport, Guid("5A4F3C21-9D7E-4B86-A1C2-7E3D0B9F6C03")]
	public interface Presentation
	{
		Application Application { get; }
		string FullName { get; }
		string Path { get; }
		MsoTriState ReadOnly { get; }
		MsoTriState Saved { get; set; }
		DocumentWindows Windows { get; }
		void Save();
		void SaveAs(string FileName, [Optional] PpSaveAsFileType FileFormat, [Optional] MsoTriState EmbedTrueTypeFonts);
		void SaveCopyAs(string FileName, [Optional] PpSaveAsFileType FileFormat, [Optional] MsoTriState EmbedTrueTypeFonts);
		void Close();
		void ExportAsFixedFormat(string Path, PpFixedFormatType FixedFormatType, [Optional] PpFixedFormatIntent Intent,
			[Optional] MsoTriState FrameSlides, [Optional] PpPrintHandoutOrder HandoutOrder,
			[Optional] PpPrintOutputType OutputType, [Optional] MsoTriState PrintHiddenSlides,
			[Optional] PrintRange PrintRange, [Optional] PpPrintRangeType RangeType, [Optional] string SlideShowName,
			[Optional] bool IncludeDocProperties, [Optional] bool KeepIRMSettings, [Optional] bool DocStructureTags, [Optional] bool BitmapMissingFonts,
			[Optional] bool UseISO19005_1, object ExternalExporter = null);
	}

	public interface DocumentWindows : IEnumerable
	{
		int Count { get; }
		[IndexerName("_Default")] DocumentWindow this[int Index] { get; }
	}

	public interface DocumentWindow
	{
		PpWindowState WindowState { get; set; }
		void Activate();
	}

	public interface PrintRange { }

	public enum PpWindowState { ppWindowNormal = 1, ppWindowMinimized = 2 }
	public enum PpFixedFormatIntent { ppFixedFormatIntentScreen = 1, ppFixedFormatIntentPrint = 2 }
	public enum PpFixedFormatType { ppFixedFormatTypePDF = 2 }
	public enum PpPrintHandoutOrder { ppPrintHandoutVerticalFirst = 1 }
	public enum PpPrintOutputType { ppPrintOutputSlides = 1 }
	public enum PpPrintRangeType { ppPrintAll = 1 }
	public enum PpSaveAsFileType { ppSaveAsDefault = 11 }
}
