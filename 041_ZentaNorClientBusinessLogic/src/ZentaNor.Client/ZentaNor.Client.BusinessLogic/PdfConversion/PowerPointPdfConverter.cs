/*
 * Converts presentations to PDF through PowerPoint COM automation. Unlike the Excel and Visio
 * converters, it first tries to reuse a running PowerPoint found by the marshal wrapper and only
 * starts its own instance when none is returned. The isNewApplicationInstance flag then decides in
 * the finally block whether the application is quit and fully released or only this reference is
 * released. The presentation is always closed and released before the application is handled.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.PdfConversion;
using ZentaNor.Client.Common.Helpers;
using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Marshal = System.Runtime.InteropServices.Marshal;

namespace ZentaNor.Client.BusinessLogic.PdfConversion
{
    public class PowerPointPdfConverter : IMsOfficeApplicationPdfConverter
    {
        private readonly IMarshalWrapper marshalWrapper;

        public PowerPointPdfConverter(
            IMarshalWrapper marshalWrapper)
        {
            this.marshalWrapper = marshalWrapper;
        }

        public bool CanProcessExtension(string extension)
        {
            return PdfConversionHelper.IsPowerPointExtension(extension);
        }

        /// <summary>
        /// Exceptions from opening or exporting propagate after cleanup. preserveMarkup plays no
        /// part in this export.
        /// </summary>
        public void ConvertToPdf(string fileName, string sourceFile, bool isPdfA, bool preserveMarkup)
        {
            bool isNewApplicationInstance = false;
            Application app = null;
            Microsoft.Office.Interop.PowerPoint.Presentation presentation = null;
            try
            {
                // The "as" cast also yields null when the returned object is not a PowerPoint
                // Application, which leads to a new instance.
                app = this.marshalWrapper.GetActiveObjectSafe("PowerPoint.Application") as Application;
                if (app == null)
                {
                    // Only an instance created here is marked as new, so only it is quit later.
                    app = (Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("91493441-5A91-11CF-8700-00AA0060263B")));
                    isNewApplicationInstance = true;
                }

                // Opened read-only and without a window, with Untitled false so the presentation
                // keeps its file name.
                presentation = app.Presentations.Open(
                                FileName: sourceFile,
                                ReadOnly: MsoTriState.msoTrue,
                                Untitled: MsoTriState.msoFalse,
                                WithWindow: MsoTriState.msoFalse);
                // isPdfA maps to UseISO19005_1, the PDF/A-1 switch. Every other option is fixed:
                // print intent, all slides, hidden slides left out, document properties excluded,
                // IRM settings and structure tags kept, and fonts that cannot be embedded rendered
                // as bitmaps.
                presentation.ExportAsFixedFormat(
                             Path: fileName,
                             FixedFormatType: PpFixedFormatType.ppFixedFormatTypePDF,
                             Intent: PpFixedFormatIntent.ppFixedFormatIntentPrint,
                             FrameSlides: MsoTriState.msoFalse,
                             HandoutOrder: PpPrintHandoutOrder.ppPrintHandoutVerticalFirst,
                             OutputType: PpPrintOutputType.ppPrintOutputSlides,
                             PrintHiddenSlides: MsoTriState.msoFalse,
                             PrintRange: null,
                             RangeType: PpPrintRangeType.ppPrintAll,
                             SlideShowName: "",
                             IncludeDocProperties: false,
                             KeepIRMSettings: true,
                             DocStructureTags: true,
                             BitmapMissingFonts: true,
                             UseISO19005_1: isPdfA,
                             ExternalExporter: Type.Missing);
            }
            finally
            {
                // Saved is set so Close does not try to save the read-only copy.
                if (presentation != null)
                {
                    presentation.Saved = MsoTriState.msoTrue;
                    presentation.Close();
                    marshalWrapper.ReleaseComObject(presentation);
                }

                if (app != null)
                {
                    // An instance started here is quit and finally released so no PowerPoint
                    // process is left behind.
                    if (isNewApplicationInstance)
                    {
                        app.Quit();
                        marshalWrapper.FinalReleaseComObject(app);
                    }
                    else
                    {
                        // A reused instance is only released, not quit, so the PowerPoint that was
                        // already running and its other presentations stay open.
                        marshalWrapper.ReleaseComObject(app);
                    }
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
