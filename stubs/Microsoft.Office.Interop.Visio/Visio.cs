// Stand-in for the Visio object model (Microsoft.Office.Interop.Visio): the interfaces and enums that the ZentaNor code
// uses, with no logic of Visio. Shape cells, which Visio reaches by an indexed property, are handed back as dynamic, and so
// are the raster-export flip and rotation, which the code sets from and reads into its own enums. The variant left out with Type.Missing
// defaults to null (it binds under Mono).
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Visio
{
	[ComImport, Guid("9C2E7A14-5B3D-4F68-8E1A-3D6C0F2B7A01")]
	public interface Application
	{
		string Version { get; }
		Document ActiveDocument { get; }
		bool Visible { get; set; }
		string ActivePrinter { get; set; }
		Documents Documents { get; }
		Window Window { get; }
		Window ActiveWindow { get; }
		Windows Windows { get; }
		Page ActivePage { get; }
		ApplicationSettings Settings { get; }
		CommandBars CommandBars { get; }
		void Quit();
	}

	[ComImport, Guid("9C2E7A14-5B3D-4F68-8E1A-3D6C0F2B7A02")]
	public interface InvisibleApp : Application { }

	[ComImport, Guid("9C2E7A14-5B3D-4F68-8E1A-3D6C0F2B7A03")]
	public interface Documents : IEnumerable
	{
		int Count { get; }
		Document Open(string FileName);
		Document OpenEx(string FileName, short Flags);
		Document Add(string FileName);
		Document AddEx(string FileName, [Optional] VisMeasurementSystem MeasurementSystem, [Optional] int Flags, [Optional] int LangID);
	}

	[ComImport, Guid("9C2E7A14-5B3D-4F68-8E1A-3D6C0F2B7A04")]
	public interface Document
	{
		int ID { get; }
		string FullName { get; }
		string Path { get; }
		short ReadOnly { get; }
		bool Saved { get; set; }
		Application Application { get; }
		void Save();
		short SaveAs(string FileName);
		void Close();
		void ExportAsFixedFormat(VisFixedFormatTypes FixedFormat, string OutputFileName, VisDocExIntent Intent, VisPrintOutRange PrintRange,
			[Optional] int FromPage, [Optional] int ToPage, [Optional] bool ColorAsBitmap, [Optional] bool IncludeBackground, [Optional] bool IncludeDocumentProperties,
			[Optional] bool IncludeStructureTags, [Optional] bool UseISO19005_1, object FixedFormatExtClass = null);
	}

	public interface Window
	{
		bool Visible { get; set; }
		int WindowHandle { get; }
		int WindowHandle32 { get; }
		Document Document { get; }
		void Activate();
	}

	public interface Windows : IEnumerable
	{
		short Count { get; }
		[IndexerName("_Default")] Window this[short Index] { get; }
	}

	public interface Page
	{
		Shape PageSheet { get; }
		Shapes Shapes { get; }
		void Export(string FileName);
	}

	public interface Shapes : IEnumerable
	{
		short Count { get; }
	}

	public interface Shape
	{
		dynamic Cells { get; }
	}

	public interface ApplicationSettings
	{
		uint RasterExportBackgroundColor { get; set; }
		VisRasterExportColorFormat RasterExportColorFormat { get; set; }
		VisRasterExportColorReduction RasterExportColorReduction { get; set; }
		VisRasterExportDataCompression RasterExportDataCompression { get; set; }
		VisRasterExportDataFormat RasterExportDataFormat { get; set; }
		dynamic RasterExportFlip { get; set; }
		VisRasterExportOperation RasterExportOperation { get; set; }
		int RasterExportQuality { get; set; }
		dynamic RasterExportRotation { get; set; }
		uint RasterExportTransparencyColor { get; set; }
		bool RasterExportUseTransparencyColor { get; set; }
		void GetRasterExportResolution(out VisRasterExportResolution resolution, out double width, out double height, out VisRasterExportResolutionUnits resolutionUnits);
		void GetRasterExportSize(out VisRasterExportSize size, out double width, out double height, out VisRasterExportSizeUnits sizeUnits);
		void SetRasterExportResolution(VisRasterExportResolution resolution, double width, double height, VisRasterExportResolutionUnits resolutionUnits);
		void SetRasterExportSize(VisRasterExportSize size, double width, double height, VisRasterExportSizeUnits sizeUnits);
	}

	public enum VisOpenSaveArgs { visOpenRO = 2 }
	public enum VisDocExIntent { visDocExIntentScreen = 0 }
	public enum VisFixedFormatTypes { visFixedFormatPDF = 1 }
	public enum VisPrintOutRange { visPrintAll = 0 }
	public enum VisMeasurementSystem { visMSDefault = 0 }
	public enum VisRasterExportSizeUnits { }
	public enum VisRasterExportSize { }
	public enum VisRasterExportResolutionUnits { }
	public enum VisRasterExportResolution { }
	public enum VisRasterExportOperation { }
	public enum VisRasterExportDataFormat { }
	public enum VisRasterExportDataCompression { }
	public enum VisRasterExportColorReduction { }
	public enum VisRasterExportColorFormat { }
}
