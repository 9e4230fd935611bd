/*
 * Builds and cleans local file names for downloaded documents and web attachments. Normalize drops
 * or replaces characters that are invalid in names or paths. The GetFullLocalFileName overloads
 * and GetFullWebAttachmentLocalFileName append an index, identifier and version, then shorten the
 * base name until folder plus name fits MAX_FILE_NAME_LENGTH. The fileNamesWithIdentifier pattern
 * recognises the " dddd-dddd-dddd v.N.ext" tail so it can be kept whole or stripped. The other
 * helpers extract extensions, build indexed or unsaved names, and detect reserved device names and
 * template extensions.
 */
namespace ZentaNor.Client.Common.Infrastructure
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    using Models;

    /// <summary>
    /// Contains all necessary methods for proper locale document's name normalization  
    /// </summary>
    public static class FileNameNormalization
    {
        /// <summary>
        /// Contains all invalid symbols that can't presented in file name
        /// </summary>
        public static readonly string InvalidChars = new string(Path.GetInvalidFileNameChars())
                                                     + new string(Path.GetInvalidPathChars());

        /// <summary>
        /// Maximum allowed file name length without extension
        /// </summary>
        public const int MAXIMUM_ALLOWED_FILE_NAME_LENGTH_WITHOUT_EXTENSION = 200;

        /// <summary>
        /// Default length of file extension like: dotx, xlsx, docm, doc, jpeg etc.
        /// </summary>
        public const int DEFAULT_EXTENSION_LENGTH = 4;

        /// <summary>
        /// Symbol which must be appended in the end of file name in case if its length exceeded 200 symbol.
        /// Warning: its forbidden to add this symbol in the end of file name 
        /// </summary>
        public const string CROP_MARKER = "~";

        /// <summary>
        /// Matches the whole name, case-insensitively, against CON, PRN, AUX, NUL, or COM/LPT plus
        /// one digit, optionally followed by a dot and up to four word characters. "com1.txt"
        /// matches, while "CONSOLE" and "COM10" do not.
        /// </summary>
        private static readonly Regex reservedFileNames = new Regex(@"^((CON|PRN|AUX|NUL|((COM|LPT)\d))((\.)(\w{1,4})?)?)$"
        , RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Placeholders are name, optional "(index)", identifier, version and extension, so "Plan",
        /// 2, "1234-5678-9012", 3, "docx" gives "Plan(2) 1234-5678-9012 v.3.docx".
        /// </summary>
        private const string FILE_NAME_FORMAT = "{0}{1} {2} v.{3}.{4}";
        private const string INDEX_PART = "({0})";
        private const string INVALID_SYMBOL_SUBSTITUTE = "_";
        /// <summary>
        /// Only braces are special to string.Format, so the doubled parentheses are literal. The
        /// extension is appended with no separator, so callers must pass its dot.
        /// </summary>
        private const string UNSAVED_FILE_NAME_FORMAT = "{0}((Unsaved-{1})){2}";
        private const string DATETIME_FORMAT = "G";
        private const string EXTENSION_SEPARATOR = ".";
        private const int ZERO_VALUE = 0;
        /// <summary>
        /// Applied to the combined folder-plus-name path, not to the name alone.
        /// </summary>
        public const int MAX_FILE_NAME_LENGTH = 218;

        /// <summary>
        /// Applied to the web attachment file name alone, without its folder.
        /// </summary>
        public const int MAX_WEB_ATTACHMENT_FILE_NAME_LENGTH = 100;
        private const string WEB_INDEX_PART = "_{0}";
        /// <summary>
        /// Anchored at the end. In "Plan 1234-5678-9012 v.3.docx" it matches " 1234-5678-9012
        /// v.3.docx", and Match.Index marks where the plain name ends.
        /// </summary>
        private static readonly Regex fileNamesWithIdentifier = new Regex(@" \d{4}-\d{4}-\d{4} v\.\d+\.\w+$"
        , RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Matches every character outside the listed ASCII letters, digits and Latin-1 symbols.
        /// The trailing \s alternative also matches all whitespace, so spaces are replaced as well.
        /// </summary>
        private static readonly Regex WebUnsupportedCharacters = new Regex(@"[^a-zA-Z0-9\s-_ƒ…Œ™œŸ¡¢£¤¥§©ª«»°±º¹²³®µ¼½¾¿ÀÁÂÃÄÅÆÇÈÉÊËÌÍÎÏÑÒÓÔÕÖØÙÚÛÜÝßàáâãäåæçèéêëìíîïñòóôõö÷øùúûüýÿ]|\s"
        , RegexOptions.IgnoreCase | RegexOptions.Compiled);

        private const char UNDERSCORE_CHARACTER = '_';
        private const char HYPHEN_CHARACTER = '-';
        private const string DEFAULT_DOCUMENT_NAME = "NewDocument";

        public const string ZIP_EXTENSION = "zip";

        /// <summary>
        /// Listed without a leading dot and compared case-insensitively by IsTemplateFile.
        /// </summary>
        private static string[] templateExtensions = { "dot", "dotx", "dotm", "pot", "potx", "potm", "xltx", "xlt", "xltm" };

        /// <summary>
        /// Uses for save normalization
        /// </summary>
        /// <param name="fileName">File name to normalize. It may be entire path</param>
        /// <param name="replaceSymbols">Not null value will replace all invalid symbols in the file name</param>
        /// <returns></returns>
        public static string Normalize(string fileName, string replaceSymbols = null)
        {
            // Null, empty or whitespace-only input yields an empty string rather than null.
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return string.Empty;
            }

            fileName = fileName.Trim();
            var resultFileName = new StringBuilder(fileName.Length);

            // Each invalid character is dropped, or replaced by the whole replaceSymbols string
            // when one is given. "a:b" becomes "ab", or "a_b" with "_".
            foreach (char ch in fileName)
            {
                if (!InvalidChars.Contains(ch))
                {
                    resultFileName.Append(ch);
                }
                else if (!string.IsNullOrEmpty(replaceSymbols))
                {
                    resultFileName.Append(replaceSymbols);
                }
            }

            return resultFileName.ToString();
        }

        /// <summary>
        /// Uses for checking file name length and delete unnecessary last symbols in case if the file name length larger
        /// than allowed maximum.
        /// </summary>
        /// <param name="input">'input' must not contains file extension part</param>
        /// <returns></returns>
        public static string CropIfExceedMaximumLength(string input)
        {
            // Keeps the first 199 characters and adds "~", so an over-long input ends at exactly
            // 200; a null input throws.
            if (input.Length > MAXIMUM_ALLOWED_FILE_NAME_LENGTH_WITHOUT_EXTENSION)
            {
                input = input.Substring(0, MAXIMUM_ALLOWED_FILE_NAME_LENGTH_WITHOUT_EXTENSION - CROP_MARKER.Length) + CROP_MARKER;
            }
            return input;
        }

        /// <summary>
        ///Uses for checking if the document name is matching with any reserved words (port addresses and etc)
        /// </summary>
        /// <param name="fileName">File name to check</param>
        /// <returns>True if file name is reserved and false otherwise</returns>
        public static bool ValidateIfFileNameReserved(string fileName)
        {
            // Regex.IsMatch throws on a null name.
            return reservedFileNames.IsMatch(fileName);
        }

        /// <summary>
        /// Adds "(index)" only when index is above zero, then shortens info.Name until
        /// Path.Combine(folder, name) is no longer than 218 characters.
        /// </summary>
        public static string GetFullLocalFileName(string folder, DocumentInfo info, int index)
        {
            var fileName = info.Name;
            string name;
            string fullPath;

            while (true)
            {
                name = string.Format(
                    FILE_NAME_FORMAT,
                    fileName,
                    index > 0 ? string.Format(INDEX_PART, index) : string.Empty,
                    info.Identifier,
                    info.Version,
                    info.Extension);

                fullPath = Path.Combine(folder, name);
                var delta = fullPath.Length - MAX_FILE_NAME_LENGTH;

                if (delta <= 0)
                {
                    break;
                }

                // Removes delta + 1 characters and adds the one-character "~", so the path shrinks
                // by exactly delta. For a 230-character path the name loses 13 characters and
                // gains "~", giving 218. If the name is shorter than delta + 1, Substring throws.
                fileName = fileName.Substring(0, fileName.Length - delta - 1) + CROP_MARKER;
            }

            return fullPath;
        }

        /// <summary>
        /// Same length rule as the DocumentInfo overload, but the parts come from an existing file
        /// name.
        /// </summary>
        public static string GetFullLocalFileName(string folder, string filename, int index)
        {
            string fileNameWithoutExtension;
            string fileExtension;

            var normalizedMatch = fileNamesWithIdentifier.Match(filename);
            // When the identifier tail is present, that whole tail counts as the extension, so
            // cropping never cuts the identifier or version. Otherwise the tail is everything
            // after the name without extension, including the dot.
            if (normalizedMatch.Success)
            {
                fileNameWithoutExtension = filename.Substring(0, normalizedMatch.Index);
                fileExtension = normalizedMatch.Value;
            }
            else
            {
                fileNameWithoutExtension = Path.GetFileNameWithoutExtension(filename);
                fileExtension = filename.Substring(fileNameWithoutExtension.Length);
            }

            string localFileName;
            string fullLocalName;

            while (true)
            {
                // The index goes before the tail: "Plan(1) 1234-5678-9012 v.3.docx".
                localFileName = fileNameWithoutExtension +
                               (index > 0 ? string.Format(INDEX_PART, index) : string.Empty) +
                               fileExtension;

                fullLocalName = Path.Combine(folder, localFileName);

                var delta = fullLocalName.Length - MAX_FILE_NAME_LENGTH;
                if (delta <= 0)
                {
                    break;
                }

                // Same net shrink of delta as the other overload, ending in "~".
                fileNameWithoutExtension = fileNameWithoutExtension.Substring(0,
                                                                              fileNameWithoutExtension.Length - delta -
                                                                              1) + CROP_MARKER;
            }

            return fullLocalName;
        }

        /// <summary>
        /// Produces names such as "My file.PDF" with version 5 and index 2 becoming
        /// "My_file_5_2.pdf": characters are replaced by "_", the extension is lowercased, and
        /// "_version" then "_index" are appended.
        /// </summary>
        public static string GetFullWebAttachmentLocalFileName(string folder, string fileName, int index, int? versionNumber = null)
        {
            var fileNameWithoutEx = Path.GetFileNameWithoutExtension(fileName);
            var fileExtension = Path.GetExtension(fileName).ToLower();
            fileNameWithoutEx = WebUnsupportedCharacters.Replace(fileNameWithoutEx, INVALID_SYMBOL_SUBSTITUTE);

            // Leading underscores and hyphens are trimmed. A name made only of them, or of
            // replaced characters, falls back to "NewDocument".
            var uniqueFileNameWithoutEx = fileNameWithoutEx.TrimStart(UNDERSCORE_CHARACTER, HYPHEN_CHARACTER);

            fileNameWithoutEx = string.IsNullOrWhiteSpace(uniqueFileNameWithoutEx) 
                                    ? DEFAULT_DOCUMENT_NAME 
                                    : uniqueFileNameWithoutEx;

            string versionNumberSuffix = null;
            string localFileNameWithSuffix = null;
            string fullLocalName;

            while (true)
            {
                versionNumberSuffix = versionNumber.HasValue
                                          ? string.Format(WEB_INDEX_PART, versionNumber.Value)
                                          : string.Empty;

                versionNumberSuffix +=  index > 0
                                  ? string.Format(WEB_INDEX_PART, index)
                                  : string.Empty;

                // Cropping can empty the base name. In that case the suffix's leading underscore
                // is trimmed, so the name starts with the version or index.
                localFileNameWithSuffix = fileNameWithoutEx + 
                                          (
                                            string.IsNullOrWhiteSpace(fileNameWithoutEx)
                                                ? versionNumberSuffix.TrimStart(UNDERSCORE_CHARACTER, HYPHEN_CHARACTER)
                                                : versionNumberSuffix
                                          ) 
                                          + fileExtension;

                fullLocalName = Path.Combine(folder, localFileNameWithSuffix);

                // Both limits must hold: 100 characters for the name alone, and 218 for folder
                // plus name.
                var delta = localFileNameWithSuffix.Length - MAX_WEB_ATTACHMENT_FILE_NAME_LENGTH;
                var routePathDelta = fullLocalName.Length - MAX_FILE_NAME_LENGTH;

                if (delta <= 0 && routePathDelta <= 0)
                {
                    break;
                }

                // Cuts by the larger overflow with no crop marker. If the overflow exceeds the
                // remaining base length, Substring throws.
                fileNameWithoutEx = fileNameWithoutEx.Substring(0,
                                                                fileNameWithoutEx.Length - 
                                                                Math.Max(routePathDelta, delta));
            }

            return fullLocalName;
        }

        /// <summary>
        /// Strips the identifier-and-version tail but keeps the real extension, then returns only
        /// the file name part. "C:\d\Plan 1234-5678-9012 v.3.docx" gives "Plan.docx". If stripping
        /// would leave only whitespace, the name is returned with its tail.
        /// </summary>
        public static string GetFileNameWithoutIdAndVersion(string filePath)
        {
            var normalizedMatch = fileNamesWithIdentifier.Match(filePath);
            if (normalizedMatch.Success)
            {
                var denormalizedFileName = filePath.Substring(0, normalizedMatch.Index);
                if (!string.IsNullOrWhiteSpace(denormalizedFileName))
                {
                    filePath = denormalizedFileName + Path.GetExtension(filePath);
                }
            }

            return Path.GetFileName(filePath);
        }

        /// <summary>
        /// "a.docx" gives "docx". A name with no extension gives the empty string from
        /// Path.GetExtension.
        /// </summary>
        public static string GetFileExtensionWithoutDot(this string fileName)
        {
            var extension = Path.GetExtension(fileName);

            if (!string.IsNullOrWhiteSpace(extension) && extension.StartsWith(EXTENSION_SEPARATOR))
            {
                extension = extension.Substring(1);
            }
            return extension;
        }

        /// <summary>
        /// Returns the plain document name with no identifier, version or extension: "Plan
        /// 1234-5678-9012 v.3.docx" gives "Plan".
        /// </summary>
        public static string GetFileNameWithoutDot(this string fullFilepath)
        {
            var filename = GetFileNameWithoutIdAndVersion(fullFilepath);

            return Path.GetFileNameWithoutExtension(filename);
        }

        public static string GetUnsavedFileName(string originalName, string extension)
        {
            // The "G" format is culture dependent and can contain characters such as ':' or '/'.
            // Normalize turns those into "_" so the timestamp is usable in a file name.
            var creationTime = DateTime.Now.ToString(DATETIME_FORMAT);
            creationTime = Normalize(creationTime, INVALID_SYMBOL_SUBSTITUTE);

            return string.Format(UNSAVED_FILE_NAME_FORMAT,
                                       originalName,
                                       creationTime,
                                       string.IsNullOrEmpty(extension)
                                        ? string.Empty
                                       : extension);
        }

        /// <summary>
        /// Inserts "(index)" only when index is above zero and appends extension verbatim: "Doc",
        /// ".txt", 1 gives "Doc(1).txt".
        /// </summary>
        public static string BuildFileName(string fileName, string extension, int index)
        {
            return fileName +
                   (index > ZERO_VALUE ? string.Format(INDEX_PART, index) : string.Empty) +
                    extension;
        }

        /// <summary>
        /// Any exception from Path.GetFullPath, such as one for an invalid or null path, returns
        /// the input unchanged.
        /// </summary>
        public static string GetFullPath(string filePath)
        {
            try
            {
                return Path.GetFullPath(filePath);
            }
            catch (Exception)
            {
                return filePath;
            }
        }

        /// <summary>
        /// Expects the extension without its dot; ".dotx" does not match.
        /// </summary>
        public static bool IsTemplateFile(string documentExtension)
        {
            return templateExtensions.Contains(documentExtension, StringComparer.OrdinalIgnoreCase);
        }
    }
}
