// Stand-in for the Excel object model (Microsoft.Office.Interop.Excel): the interfaces and enums that the ZentaNor code
// uses, with no logic of Excel. Values that Excel hands back as variants are typed dynamic, as the code reads them; an optional
// variant parameter defaults to null, so that a call that leaves it out (Type.Missing) through reflection also binds under Mono.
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
		string Version { get; }
		Workbook ActiveWorkbook { get; }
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
		Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null, object Password = null,
			object WriteResPassword = null, object IgnoreReadOnlyRecommended = null, object Origin = null, object Delimiter = null,
			object Editable = null, object Notify = null, object Converter = null, object AddToMru = null, object Local = null,
			object CorruptLoad = null);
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
		void SaveCopyAs(object Filename = null);
		void SaveAs(object Filename = null, object FileFormat = null, object Password = null, object WriteResPassword = null,
			object ReadOnlyRecommended = null, object CreateBackup = null, XlSaveAsAccessMode AccessMode = XlSaveAsAccessMode.xlNoChange,
			object ConflictResolution = null, object AddToMru = null, object TextCodepage = null, object TextVisualLayout = null,
			object Local = null);
		void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null);
		void ExportAsFixedFormat(XlFixedFormatType Type, object Filename = null, object Quality = null, object IncludeDocProperties = null,
			object IgnorePrintAreas = null, object From = null, object To = null, object OpenAfterPublish = null,
			object FixedFormatExtClassPtr = null);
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
