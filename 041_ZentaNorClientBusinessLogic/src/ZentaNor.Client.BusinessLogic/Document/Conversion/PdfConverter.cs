/*
 * Converts Office documents to PDF by automating the matching Office application over COM, chosen
 * by the source file's extension. TryConvertToPdf reads the extension and returns silently when it
 * is not supported. Otherwise it sends the file to the Word, Excel or PowerPoint converter, or
 * only writes a trace when a supported extension matches none of the three. Each converter starts
 * an application instance, opens the source read-only and exports a PDF. Its finally block then
 * marks the document saved, closes it, quits the application and releases the COM references
 * through the injected wrapper. Exceptions still reach the caller, but only after this cleanup.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Infrastructure.Tracing;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Helpers;

namespace ZentaNor.Client.BusinessLogic
{
    public class PdfConverter : ZentaNor.Client.Common.Interfaces.IPdfConverter
    {
        private readonly IMarshalWrapper marshalWrapper;

        public PdfConverter(IMarshalWrapper marshalWrapper)
        {
            this.marshalWrapper = marshalWrapper;
        }

        public void TryConvertToPdf(string pdfFileNameName, string sourceFileName)
        {
            string extensionWithoutDot = FileNameNormalization.GetFileExtensionWithoutDot(sourceFileName);

            // Unsupported extensions fall through with no trace and no output file.
            if (PdfConversionHelper.IsSupportedExtension(extensionWithoutDot, false))
            {
                if (PdfConversionHelper.IsWordExtension(extensionWithoutDot))
                {
                    ConvertWordDocumentToPdf(pdfFileNameName, sourceFileName);
                }
                else if (PdfConversionHelper.IsExcelExtension(extensionWithoutDot))
                {
                    ConvertExcelDocumentToPdf(pdfFileNameName, sourceFileName);
                }
                else if (PdfConversionHelper.IsPowerPointExtension(extensionWithoutDot))
                {
                    ConvertPowerPointDocumentToPdf(pdfFileNameName, sourceFileName);
                }
                else
                {
                    // The source is a supported extension, but no converter here handles it, so
                    // only a trace line records the skip.
                    TracingHelper.WriteIfEnabled($"Extension {extensionWithoutDot} will not be converted to PDF");
                }
            }
        }

        private void ConvertWordDocumentToPdf(string pdfFileName, string sourceFileName)
        {
            Microsoft.Office.Interop.Word.Application WordApp = null;
            Microsoft.Office.Interop.Word.Document Doc = null;
            // This is nullable so the finally block can tell whether the original font setting was
            // read before a failure; the setting is restored only if it was read.
            bool? embedTrueTypeFontsValue = null;
            try
            {
                // Activator creates a fresh COM object from the CLSID, and the result is cast to
                // the Word application interface.
                WordApp = (Microsoft.Office.Interop.Word.Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("000209FF-0000-0000-C000-000000000046")));
                Microsoft.Office.Interop.Word.Documents docs = WordApp.Documents;
                // The interop Open method takes every argument by ref object, so each value needs
                // its own local; readOnly is the third argument, which opens the source without
                // write access.
                object fileName = sourceFileName;
                object missing = Type.Missing;
                object readOnly = true;
                object missing01 = Type.Missing;
                object missing2 = Type.Missing;
                object missing3 = Type.Missing;
                object missing4 = Type.Missing;
                object missing5 = Type.Missing;
                object missing6 = Type.Missing;
                object missing7 = Type.Missing;
                object missing8 = Type.Missing;
                object missing9 = Type.Missing;
                object missing10 = Type.Missing;
                object missing11 = Type.Missing;
                object missing12 = Type.Missing;
                object missing13 = Type.Missing;
                object missing14 = Type.Missing;
                // missing14 is kept apart from these because ExportAsFixedFormat also needs a ref
                // argument.
                Doc = docs.Open(ref fileName, ref missing, ref readOnly, ref missing01, ref missing2, ref missing3, ref missing4, ref missing5, ref missing6, ref missing7, ref missing8, ref missing9, ref missing10, ref missing11, ref missing12, ref missing13);

                // The original value is saved first so that forcing font embedding for the PDF can
                // be undone before the document is closed.
                embedTrueTypeFontsValue = Doc.EmbedTrueTypeFonts;
                Doc.EmbedTrueTypeFonts = true;

                // The whole document is exported, optimised for print, with no bookmarks; the two
                // 1 values are the From and To page numbers, which only matter for a page range.
                Doc.ExportAsFixedFormat(pdfFileName, Microsoft.Office.Interop.Word.WdExportFormat.wdExportFormatPDF, false, Microsoft.Office.Interop.Word.WdExportOptimizeFor.wdExportOptimizeForPrint, Microsoft.Office.Interop.Word.WdExportRange.wdExportAllDocument, 1, 1, Microsoft.Office.Interop.Word.WdExportItem.wdExportDocumentContent, false, true,
                    Microsoft.Office.Interop.Word.WdExportCreateBookmarks.wdExportCreateNoBookmarks,
                    true, true, true, ref missing14);
            }
            finally
            {
                if (Doc != null)
                {
                    if (embedTrueTypeFontsValue.HasValue)
                    {
                        Doc.EmbedTrueTypeFonts = embedTrueTypeFontsValue.Value;
                    }
                    // Saved is set after the font flag is restored, so Close neither prompts nor
                    // writes the temporary change back to the source.
                    Doc.Saved = true;
                    object saveChanges = Type.Missing;
                    object missing = Type.Missing;
                    object missing2 = Type.Missing;
                    // All three Close arguments are Type.Missing, so Word uses its defaults; Saved
                    // being true means nothing is written.
                    Doc.Close(ref saveChanges, ref missing, ref missing2);
                    marshalWrapper.ReleaseComObject(Doc);
                }

                if (WordApp != null)
                {
                    object missing = Type.Missing;
                    object missing2 = Type.Missing;
                    object missing3 = Type.Missing;
                    WordApp.Quit(ref missing, ref missing2, ref missing3);
                    // The application uses FinalReleaseComObject so that all of its
                    // runtime-callable references are dropped and the Word process can end; the
                    // document only gets a single release.
                    marshalWrapper.FinalReleaseComObject(WordApp);
                }
            }
        }

        private void ConvertExcelDocumentToPdf(string pdfFileName, string sourceFileName)
        {
            Microsoft.Office.Interop.Excel.Application excelApp = null;
            Microsoft.Office.Interop.Excel.Workbook workbook = null;
            try
            {
                excelApp = (Microsoft.Office.Interop.Excel.Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
                // The third argument, true, is ReadOnly; every other option is left at Excel's
                // default.
                workbook = excelApp.Workbooks.Open(sourceFileName, Type.Missing, true, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                workbook.ExportAsFixedFormat(Microsoft.Office.Interop.Excel.XlFixedFormatType.xlTypePDF,
                    pdfFileName,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            finally
            {
                if (workbook != null)
                {
                    // Setting Saved to true keeps Close from prompting about changes, so the
                    // read-only source is never written.
                    workbook.Saved = true;
                    workbook.Close(Type.Missing, Type.Missing, Type.Missing);
                    marshalWrapper.ReleaseComObject(workbook);
                }
                if (excelApp != null)
                {
                    excelApp.Quit();
                    marshalWrapper.FinalReleaseComObject(excelApp);
                }
            }
        }

        private void ConvertPowerPointDocumentToPdf(string pdfFileName, string sourceFileName)
        {
            Microsoft.Office.Interop.PowerPoint.Application pptApp = null;
            Microsoft.Office.Interop.PowerPoint.Presentation presentation = null;
            try
            {
                pptApp = (Microsoft.Office.Interop.PowerPoint.Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("91493441-5A91-11CF-8700-00AA0060263B")));
                // The arguments are ReadOnly true, Untitled false and WithWindow false, so the
                // presentation opens read-only with no visible window.
                presentation = pptApp.Presentations.Open(sourceFileName, Microsoft.Office.Core.MsoTriState.msoTrue, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoFalse);
                // The export uses screen intent, no frames, slides-only output and the full range;
                // the empty string and null fill the unused custom-range and print-range
                // parameters.
                presentation.ExportAsFixedFormat(pdfFileName, Microsoft.Office.Interop.PowerPoint.PpFixedFormatType.ppFixedFormatTypePDF,
                    Microsoft.Office.Interop.PowerPoint.PpFixedFormatIntent.ppFixedFormatIntentScreen,
                    Microsoft.Office.Core.MsoTriState.msoFalse,
                    Microsoft.Office.Interop.PowerPoint.PpPrintHandoutOrder.ppPrintHandoutVerticalFirst,
                    Microsoft.Office.Interop.PowerPoint.PpPrintOutputType.ppPrintOutputSlides,
                    Microsoft.Office.Core.MsoTriState.msoFalse,
                    null,
                    Microsoft.Office.Interop.PowerPoint.PpPrintRangeType.ppPrintAll,
                    "",
                    false,
                    true,
                    true,
                    true,
                    true,
                    Type.Missing);
            }
            finally
            {
                if (presentation != null)
                {
                    // As with Word and Excel, the presentation is marked saved so Close does not
                    // prompt and nothing is written.
                    presentation.Saved = Microsoft.Office.Core.MsoTriState.msoTrue;
                    presentation.Close();
                    marshalWrapper.ReleaseComObject(presentation);
                }
                if (pptApp != null)
                {
                    // Quit runs only when this application object has no presentations left open,
                    // so presentations opened in it by others stay open; the COM reference is
                    // released either way.
                    if (pptApp.Presentations.Count == 0) pptApp.Quit();
                    marshalWrapper.FinalReleaseComObject(pptApp);
                }
            }
        }
    }
}
