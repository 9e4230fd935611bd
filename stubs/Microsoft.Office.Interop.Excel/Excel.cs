// Stand-in for the Excel object model (Microsoft.Office.Interop.Excel): the interfaces and enums that the ZentaNor code
// uses, with no logic of Excel. Values that Excel hands back as variants are typed dynamic, as the code reads them.
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
	[ComImport, Guid("3B8E2B61-6C55-4E0F-8D0E-2A1F7C9E5B01")]
	public interface Application
	{
		bool Visible { get; set; }
		bool Interactive { get; set; }
		bool DisplayAlerts { get; set; }
		XlWindowState WindowState { get; set; }
		Workbooks Workbooks { get; }
		RecentFiles RecentFiles { get; }
		CommandBars CommandBars { get; }
		dynamic ExecuteExcel4Macro(string String);
		void Quit();
	}

	[ComImport, Guid("3B8E2B61-6C55-4E0F-8D0E-2A1F7C9E5B02")]
	public interface Workbooks : IEnumerable
	{
		int Count { get; }
		Workbook Open(string Filename, [Optional] object UpdateLinks, [Optional] object ReadOnly, [Optional] object Format, [Optional] object Password,
			[Optional] object WriteResPassword, [Optional] object IgnoreReadOnlyRecommended, [Optional] object Origin, [Optional] object Delimiter,
			[Optional] object Editable, [Optional] object Notify, [Optional] object Converter, [Optional] object AddToMru, [Optional] object Local,
			[Optional] object CorruptLoad);
	}

	[ComImport, Guid("3B8E2B61-6C55-4E0F-8D0E-2A1F7C9E5B03")]
	public interface Workbook
	{
		Application Application { get; }
		string Name { get; }
		string FullName { get; }
		string Path { get; }
		bool ReadOnly { get; }
		bool Saved { get; set; }
		Windows Windows { get; }
		dynamic ActiveSheet { get; }
		void Activate();
		void Save();
		void SaveCopyAs([Optional] object Filename);
		void SaveAs([Optional] object Filename, [Optional] object FileFormat, [Optional] object Password, [Optional] object WriteResPassword,
			[Optional] object ReadOnlyRecommended, [Optional] object CreateBackup, [Optional] XlSaveAsAccessMode AccessMode,
			[Optional] object ConflictResolution, [Optional] object AddToMru, [Optional] object TextCodepage, [Optional] object TextVisualLayout,
			[Optional] object Local);
		void Close([Optional] object SaveChanges, [Optional] object Filename, [Optional] object RouteWorkbook);
		void ExportAsFixedFormat(XlFixedFormatType Type, [Optional] object Filename, [Optional] object Quality, [Optional] object IncludeDocProperties,
			[Optional] object IgnorePrintAreas, [Optional] object From, [Optional] object To, [Optional] object OpenAfterPublish,
			[Optional] object FixedFormatExtClassPtr);
	}

	public interface Windows : IEnumerable
	{
		int Count { get; }
		[IndexerName("_Default")] Window this[object Index] { get; }
	}

	public interface Window
	{
		dynamic Caption { get; set; }
		bool Visible { get; set; }
		int Hwnd { get; }
		XlWindowState WindowState { get; set; }
	}

	public interface RecentFiles : IEnumerable { }

	public interface RecentFile
	{
		string Path { get; }
		void Delete();
	}

	public enum XlFixedFormatType { xlTypePDF = 0 }
	public enum XlSaveAsAccessMode { xlNoChange = 1 }
	public enum XlWindowState { xlMaximized = -4137, xlMinimized = -4140, xlNormal = -4143 }
}
