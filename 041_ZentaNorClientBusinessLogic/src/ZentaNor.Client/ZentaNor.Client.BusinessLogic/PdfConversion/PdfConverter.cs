/*
 * Routes a source file to the first Office converter that claims its extension. It copies the
 * source to a temporary file, lets that converter write the PDF from the copy, and then removes
 * the temporary file. Converters are asked in constructor order: Word, Excel, PowerPoint, Visio. A
 * converter may demand a specific temp file name. That file is then created inside a new
 * GUID-named temp folder, and the whole folder is deleted afterwards. Conversion errors propagate
 * to the caller, while cleanup errors are only logged.
 */
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.PdfConversion;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure.Tracing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZentaNor.Client.BusinessLogic.PdfConversion
{
    public class PdfConverter : IPdfConverter
    {
        private readonly IFileInfoHelper fileInfoHelper;

        private readonly IExceptionLogger exceptionLogger;

        private readonly List<IMsOfficeApplicationPdfConverter> msOfficeApplicationPdfConverters;

        public PdfConverter(
            IFileInfoHelper fileInfoHelper,
            IExceptionLogger exceptionLogger,
            IMsOfficeApplicationPdfConverter wordPdfConverter,
            IMsOfficeApplicationPdfConverter excelPdfConverter,
            IMsOfficeApplicationPdfConverter powerPointPdfConverter,
            IMsOfficeApplicationPdfConverter visioPdfConverter)
        {
            this.fileInfoHelper = fileInfoHelper;
            this.exceptionLogger = exceptionLogger;
            // The list order decides which converter wins, because FirstOrDefault returns the
            // first one whose CanProcessExtension is true.
            msOfficeApplicationPdfConverters = new List<IMsOfficeApplicationPdfConverter>()
            {
                wordPdfConverter,
                excelPdfConverter,
                powerPointPdfConverter,
                visioPdfConverter
            };
        }

        /// <summary>
        /// isPdfA defaults to true and preserveMarkup to false. Both are passed through unchanged
        /// to the chosen converter.
        /// </summary>
        public void TryConvertToPdf(string fileName, string sourceFile, bool isPdfA = true, bool preserveMarkup = false)
        {
            string sourceFileExtension = FileNameNormalization.GetFileExtensionWithoutDot(sourceFile);

            // Unsupported extensions return without any conversion, copy or log entry.
            if (PdfConversionHelper.IsSupportedExtension(sourceFileExtension, false))
            {
                bool specificNameRequired = false;

                string tempFilePath = string.Empty;

                string requiredName = string.Empty;

                IMsOfficeApplicationPdfConverter msOfficeApplicationPdfConverter =
                    msOfficeApplicationPdfConverters.FirstOrDefault(i => i.CanProcessExtension(sourceFileExtension));

                // A supported extension that no converter accepts is traced and skipped rather
                // than treated as an error.
                if (msOfficeApplicationPdfConverter == null)
                {
                    TracingHelper.WriteIfEnabled($"Extension {sourceFileExtension} will not be converted to PDF");
                    return;
                }

                // Example: a requiredName of "Report.docx" gives a temp path of the form
                // <temp>\<new guid>\Report.docx, and specificNameRequired selects folder deletion
                // during cleanup.
                if (msOfficeApplicationPdfConverter.SpecificTempFileNameRequired(sourceFile, out requiredName))
                {
                    tempFilePath = GetTempPathWithSpecificFileName(requiredName);
                    specificNameRequired = true;
                }
                else
                {
                    tempFilePath = fileInfoHelper.GetTempFileName(sourceFileExtension, true);
                }

                try
                {
                    // The copy overwrites the file already created at tempFilePath. The converter
                    // then reads the copy, never the original source.
                    fileInfoHelper.IORetry(() => { fileInfoHelper.Copy(sourceFile, tempFilePath, true); });
                    msOfficeApplicationPdfConverter.ConvertToPdf(fileName, tempFilePath, isPdfA, preserveMarkup);
                }
                finally
                {
                    // The inner try keeps a cleanup failure from replacing an exception thrown by
                    // the conversion; the cleanup failure is logged instead.
                    try
                    {
                        // In the specific-name case the GUID parent folder is deleted recursively,
                        // which also removes the temp file.
                        if (specificNameRequired)
                        {
                            string folderToDelete = fileInfoHelper.GetParentFolder(tempFilePath);
                            fileInfoHelper.IORetry(() => { fileInfoHelper.DeleteDirectory(folderToDelete, true); });
                        }
                        else
                        {
                            fileInfoHelper.IORetry(() => { fileInfoHelper.Delete(tempFilePath); });
                        }
                    }
                    catch (Exception ex)
                    {
                        this.exceptionLogger.Log(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only the file name part of the requested name and creates that file in a new temp
        /// subfolder named by a GUID. This lets files that need the same name avoid clashing.
        /// </summary>
        private string GetTempPathWithSpecificFileName(string tempFileName)
        {
            string name = fileInfoHelper.GetFileName(tempFileName);
            string random = fileInfoHelper.CreateDirectoryInTemp(Guid.NewGuid().ToString());
            return fileInfoHelper.CreateFile(random, name);
        }
    }
}
