namespace ZentaNor.Client.Common.Contracts.Interfaces.PdfConversion
{
    public interface IMsOfficeApplicationPdfConverter
    {
        /// <summary>
        /// Tells whether the converter needs the source file under a specific temporary file name.
        /// </summary>
        /// <param name="sourceFile">Source file.</param>
        /// <param name="requiredName">The required file name.</param>
        /// <returns>True if a specific temporary file name is required.</returns>
        bool SpecificTempFileNameRequired(string sourceFile, out string requiredName);

        /// <summary>
        /// Tells whether the converter can prepare a PDF for files with the given extension.
        /// There is no point to call ConvertToPdf if it is not true.
        /// </summary>
        /// <param name="extension"> File extension to convert to PDF.</param>
        /// <returns>True if converter can process such file extensions.</returns>
        bool CanProcessExtension(string extension);

        /// <summary>
        /// Call this only when CanProcessExtension was true for the file's extension. If
        /// SpecificTempFileNameRequired returned true, the source is expected under requiredName.
        /// Neither flag has a default here.
        /// </summary>
        void ConvertToPdf(string fileName, string sourceFile, bool isPdfA, bool preserveMarkup);
    }
}
