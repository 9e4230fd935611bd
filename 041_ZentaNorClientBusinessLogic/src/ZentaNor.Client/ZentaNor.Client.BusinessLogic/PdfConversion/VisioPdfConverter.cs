/*
 * Converts Visio drawings to PDF through a new invisible Visio instance. The drawing is opened
 * read-only and all of it is exported. A finally block closes and releases the document and then
 * quits and releases the application, so a failed open or export still shuts down the instance.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.PdfConversion;
using ZentaNor.Client.Common.Helpers;
using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Visio;
using InvisibleApp = Microsoft.Office.Interop.Visio.InvisibleApp;
using Marshal = System.Runtime.InteropServices.Marshal;

namespace ZentaNor.Client.BusinessLogic.PdfConversion
{
    public class VisioPdfConverter : IMsOfficeApplicationPdfConverter
    {
        private readonly IMarshalWrapper marshalWrapper;

        public VisioPdfConverter(
            IMarshalWrapper marshalWrapper)
        {
            this.marshalWrapper = marshalWrapper;
        }

        public bool CanProcessExtension(string extension)
        {
            return PdfConversionHelper.IsVisioExtension(extension);
        }

        /// <summary>
        /// Exceptions from opening or exporting reach the caller after cleanup. preserveMarkup
        /// plays no part here.
        /// </summary>
        public void ConvertToPdf(string fileName, string sourceFile, bool isPdfA, bool preserveMarkup)
        {
            InvisibleApp app = null;
            Document wordDocument = null;
            try
            {
                // Created as InvisibleApp, the Visio automation object that runs without showing a
                // window.
                app = (InvisibleApp)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("000D0A26-0000-0000-C000-000000000046")));
                // OpenEx takes its flags as a short, hence the cast; visOpenRO opens the drawing
                // read-only.
                wordDocument = app.Documents.OpenEx(
                    sourceFile,
                    (short)VisOpenSaveArgs.visOpenRO);
                // Exports with screen intent over the full print range. isPdfA is passed as the
                // ISO 19005-1 flag, and the remaining positional arguments are fixed.
                wordDocument.ExportAsFixedFormat(
                    VisFixedFormatTypes.visFixedFormatPDF,
                    fileName,
                    VisDocExIntent.visDocExIntentScreen,
                    VisPrintOutRange.visPrintAll,
                    1,
                    -1,
                    false,
                    true,
                    true,
                    true,
                    isPdfA,
                    System.Type.Missing);
            }
            finally
            {
                // Saved is set so Close neither prompts nor writes. The document is released
                // before the application is quit.
                if (wordDocument != null)
                {
                    wordDocument.Saved = true;
                    wordDocument.Close();
                    marshalWrapper.ReleaseComObject(wordDocument);
                }

                if (app != null)
                {
                    app.Quit();
                    marshalWrapper.FinalReleaseComObject(app);
                }
            }
        }

        public bool SpecificTempFileNameRequired(string sourceFile, out string requiredName)
        {
            requiredName = null;
            return false;
        }
    }
}
