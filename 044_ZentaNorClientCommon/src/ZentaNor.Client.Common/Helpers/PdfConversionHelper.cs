/*
 * Classifies a file extension as Word, Excel, PowerPoint or Visio, or as part of the combined set
 * of convertible extensions. Extensions are bare, with no leading dot, and every check compares
 * with OrdinalIgnoreCase, so "DOCX" matches but ".docx" does not. The combined list is
 * concatenated from the four group lists during type initialization, and the static constructor
 * then appends "pdf" to it.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZentaNor.Client.Common.Helpers
{
    public static class PdfConversionHelper
    {
        public const string PdfExtension = "pdf";
        private static readonly List<string> WordExtensionsToConvert = new List<string>
        {
            "doc",
            "docx"
        };

        private static readonly List<string> ExcelExtensionsToConvert = new List<string>
        {
            "xls",
            "xlsx"
        };

        private static readonly List<string> PowerPointExtensionsToConvert = new List<string>
        {
            "ppt",
            "pptx"
        };

        private static readonly List<string> VisioExtensionsToConvert = new List<string>
        {
            "vsd",
            "vsdx"
        };

        /// <summary>
        /// Static field initializers run in textual order and before the static constructor body,
        /// so the four group lists above must be declared first (otherwise Concat would receive
        /// null), and this list already exists when pdf is added to it.
        /// </summary>
        private static readonly List<string> ExtensionsToConvert = WordExtensionsToConvert
            .Concat(ExcelExtensionsToConvert)
            .Concat(PowerPointExtensionsToConvert)
            .Concat(VisioExtensionsToConvert)
            .ToList();

        static PdfConversionHelper()
        {
            ExtensionsToConvert.Add(PdfExtension);
        }

        public static bool IsSupportedExtension(string extension, bool ignorePdfExtension = false)
        {
            // With ignorePdfExtension set, pdf is filtered out before the lookup: "PDF" yields
            // true by default and false when the flag is true.
            return ignorePdfExtension
                ? ExtensionsToConvert.Where(ext => ext != PdfExtension).Contains(extension, System.StringComparer.OrdinalIgnoreCase)
                : ExtensionsToConvert.Contains(extension, System.StringComparer.OrdinalIgnoreCase);
        }

        public static bool IsWordExtension(string extension)
        {
            return WordExtensionsToConvert.Contains(extension, System.StringComparer.OrdinalIgnoreCase);
        }

        public static bool IsExcelExtension(string extension)
        {
            return ExcelExtensionsToConvert.Contains(extension, System.StringComparer.OrdinalIgnoreCase);
        }
        public static bool IsVisioExtension(string extension)
        {
            return VisioExtensionsToConvert.Contains(extension, System.StringComparer.OrdinalIgnoreCase);
        }

        public static bool IsPowerPointExtension(string extension)
        {
            return PowerPointExtensionsToConvert.Contains(extension, System.StringComparer.OrdinalIgnoreCase);
        }
    }
}
