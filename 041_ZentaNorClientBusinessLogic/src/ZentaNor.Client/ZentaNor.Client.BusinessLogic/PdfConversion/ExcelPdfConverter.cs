/*
 * Converts spreadsheet files to PDF through a new Excel Application COM instance. It opens the
 * file read-only, exports it with ExportAsFixedFormat, and in a finally block closes and releases
 * the workbook and then quits and releases the application. PdfConverter picks it by extension.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.PdfConversion;
using ZentaNor.Client.Common.Helpers;
using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using Marshal = System.Runtime.InteropServices.Marshal;

namespace ZentaNor.Client.BusinessLogic.PdfConversion
{
    public class ExcelPdfConverter : IMsOfficeApplicationPdfConverter
    {
        private readonly IMarshalWrapper marshalWrapper;

        public ExcelPdfConverter(
            IMarshalWrapper marshalWrapper)
        {
            this.marshalWrapper = marshalWrapper;
        }

        public bool CanProcessExtension(string extension)
        {
            return PdfConversionHelper.IsExcelExtension(extension);
        }

        /// <summary>
        /// fileName is the PDF output path and sourceFile the workbook to read. Exceptions reach
        /// the caller only after the finally cleanup has run.
        /// </summary>
        public void ConvertToPdf(string fileName, string sourceFile, bool isPdfA, bool preserveMarkup)
        {
            Application app = null;
            Workbook wb = null;
            try
            {
                // A fresh instance is created from the hard-coded class ID rather than looked up,
                // so cleanup always quits it.
                app = (Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
                wb = app.Workbooks.Open(
                    Filename: sourceFile,
                    Type.Missing,
                    ReadOnly: true);
                wb.ExportAsFixedFormat(XlFixedFormatType.xlTypePDF, fileName);
            }
            finally
            {
                // Marking the workbook Saved lets Close proceed without a save prompt. The
                // workbook is released before its owning application is quit.
                if (wb != null)
                {
                    wb.Saved = true;
                    wb.Close();
                    marshalWrapper.ReleaseComObject(wb);
                }

                if (app != null)
                {
                    app.Quit();
                    marshalWrapper.FinalReleaseComObject(app);
                }
            }
        }

        /// <summary>
        /// Excel needs no particular temp name, so PdfConverter uses a generated temp file name
        /// instead.
        /// </summary>
        public bool SpecificTempFileNameRequired(string sourceFile, out string requiredName)
        {
            requiredName = null;
            return false;
        }
    }
}
