/*
 * Static helpers that turn document names into Windows-safe local file names and read identifiers
 * back out of them. Normalize strips or replaces invalid characters. The GetFull builders add
 * version and index suffixes, then shorten the base name in a loop until the combined folder path
 * fits MaxFileNameLength, and for web attachments also a 100-character name. Two regular
 * expressions recognise names laid out as "name id v.version.ext" or "id v.version name.ext". The
 * readers pull the name, id or version group from them. Members share only read-only regexes and
 * constants.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.Infrastructure
{
    /// <summary>
    /// This class was created to avoid duplication of the code.
    /// </summary>
    public static class FileNameNormalization
    {
        /// <summary>
        /// The maximum allowed file name length.
        /// </summary>
        public const int MaximumAllowedFileNameLengthWithoutExtension = 1000;

        /// <summary>
        /// The default extension length
        /// </summary>
        public const int DefaultExtensionLength = 4;
        /// <summary>
        /// The crop marker used to crop and indicate that file name was cropped.
        /// </summary>
        public const string CropMarker = "~";

        /// <summary>
        /// Limit on the whole combined path, folder plus file name, checked by both
        /// GetFullLocalFileName overloads and the web attachment builder.
        /// </summary>
        public const int MaxFileNameLength = 218;
        /// <summary>
        /// Index suffix placed after the name: index 2 gives "(2)", and an index of 0 or below adds
        /// nothing.
        /// </summary>
        private const string IndexPart = "({0})";
        private const string InvalidSymbolSubstitute = "_";

        /// <summary>
        /// Union of invalid file-name and path characters; any overlap does no harm because
        /// Normalize only tests membership.
        /// </summary>
        public static readonly string InvalidChars = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());

        /// <summary>
        /// Whole-string, case-insensitive match of CON, PRN, AUX, NUL, or COM/LPT plus one digit,
        /// optionally with a dot and up to four word characters. So "con", "COM1.txt" and "nul."
        /// match, but "console.txt" does not.
        /// </summary>
        private static readonly Regex ReservedFileNames = new Regex(
            @"^((CON|PRN|AUX|NUL|((COM|LPT)\d))((\.)(\w{1,4})?)?)$",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// Accepts two layouts, each ending in a dot and a word-character extension: "Report
        /// 1111-2222-3333 v.2.docx" and "1111-2222-3333 v.2 Report.docx". Both define the groups
        /// name, id and version, and the version may carry one decimal part such as 2.1.
        /// </summary>
        private static readonly Regex FileNamesWithIdentifier = new Regex(@"(?:^(?<name>.+?) (?<id>\d{4}-\d{4}-\d{4}) v\.(?<version>\d+(\.\d+)?)\.\w+$)|(?:^(?<id>\d{4}-\d{4}-\d{4}) v\.(?<version>\d+(\.\d+)?) (?<name>.+?)\.\w+$)",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// Matches only the tail " id v.version.ext", so the caller can crop the text before it
        /// while keeping identifier, version and extension together.
        /// </summary>
        private static readonly Regex FileNamesWithBackIdentifier = new Regex(@" (\d{4}-\d{4}-\d{4}) v\.(\d+(\.\d+)?)\.\w+$",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// Matches every whitespace character and every character outside the allowed ASCII
        /// letters, digits and listed Latin-1 letters and symbols. The web builder replaces each
        /// match with an underscore.
        /// </summary>
        private static readonly Regex WebUnsupportedCharacters = new Regex(@"[^a-zA-Z0-9\s-_ƒ…Œ™œŸ¡¢£¤¥§©ª«»°±º¹²³®µ¼½¾¿ÀÁÂÃÄÅÆÇÈÉÊËÌÍÎÏÑÒÓÔÕÖØÙÚÛÜÝßàáâãäåæçèéêëìíîïñòóôõö÷øùúûüýÿ]|\s",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// Stored without dots, so IsTemplateFile("dotx") is true but IsTemplateFile(".dotx") is
        /// false.
        /// </summary>
        private static readonly string[] TemplateExtensions = { "dot", "dotx", "dotm", "pot", "potx", "potm", "xltx", "xlt", "xltm" };
        /// <summary>
        /// Stored with dots; IsMessageExtension trims dots on both sides, so "msg" and ".MSG" both
        /// match.
        /// </summary>
        public static readonly string[] MessageExtensions = { EmlExtension, MsgExtension };

        private const string VersionPart = " v.{0}";
        private const char UnderscoreCharacter = '_';
        private const char HyphenCharacter = '-';
        private const int ZeroValue = 0;
        private const string WebIndexPart = "_{0}";
        private const string DefaultDocumentName = "NewDocument";
        /// <summary>
        /// Limit on the web attachment file name including extension, checked alongside the
        /// full-path limit.
        /// </summary>
        private const int MaxWebAttachmentFileNameLength = 100;

        public const string ZipExtension = "zip";
        public const string EmlExtension = ".eml";
        public const string MsgExtension = ".msg";

        /// <summary>
        /// Parentheses are literal in string.Format, so "Report" and ".docx" give
        /// "Report((Unsaved-stamp)).docx".
        /// </summary>
        private const string UnsavedFileNameFormat = "{0}((Unsaved-{1})){2}";
        /// <summary>
        /// General date/time pattern, which depends on the current culture and resolves only to
        /// seconds. Two calls within the same second therefore build the same name.
        /// </summary>
        private const string DatetimeFormat = "G";
        private const string ExtensionSeparator = ".";

        /// <summary>
        /// Converts the document name to a valid Windows file name by replacing invalid characters by underscore.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="replaceSymbols"></param>
        /// <returns></returns>
        public static string Normalize(string fileName, string replaceSymbols = null)
        {
            // Null, empty or all-whitespace input returns an empty string rather than throwing.
            if (string.IsNullOrWhiteSpace(fileName))
                return string.Empty;

            fileName = fileName.Trim();

            var buf = new StringBuilder(fileName.Length);
            foreach (var c in fileName)
            {
                if (InvalidChars.Contains(c))
                {
                    // With replaceSymbols null or empty, each invalid character is dropped: "a:b"
                    // becomes "ab", while replaceSymbols "_" gives "a_b".
                    if (!string.IsNullOrEmpty(replaceSymbols))
                        buf.Append(replaceSymbols);
                }
                else
                {
                    buf.Append(c);
                }   
            }

            return buf.ToString();
        }

        /// <summary>
        /// Crops the input if it exceeds the maximum length.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public static string CropIfExceedMaximumLength(string input)
        {
            // Null input throws. A 1005-character input becomes its first 999 characters plus "~",
            // exactly 1000, and input of 1000 or fewer characters is returned unchanged.
            if (input.Length > MaximumAllowedFileNameLengthWithoutExtension)
            {
                input = input.Substring(0, MaximumAllowedFileNameLengthWithoutExtension - CropMarker.Length) + CropMarker;
            }

            return input;
        }

        /// <summary>
        /// Validates if file name reserved - this check is required to avoid process stuck.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>
        ///   <c>true</c> if [is file name reserved] [the specified file name]; otherwise, <c>false</c>.
        /// </returns>
        public static bool ValidateIfFileNameReserved(string fileName)
        {
            // Only the whole string is tested, so pass a bare file name; "C:\con.txt" does not
            // match.
            return ReservedFileNames.IsMatch(fileName);
        }

        public static string GetFullLocalFileName(string fileNameFormat, string folder, DocumentInfo info, int index)
        {
            var name = info.Name;
            string fullFileName;
            string localFileName;
            while (true)
            {
                // Placeholders in fileNameFormat are {0} name, {1} index suffix, {2} identifier,
                // {3} version label and {4} extension.
                fullFileName = string.Format(fileNameFormat,
                name,
                index > ZeroValue ? string.Format(IndexPart, index) : string.Empty,
                info.Identifier,
                info.VersionLabel,
                info.Extension);

                localFileName = Path.Combine(folder, fullFileName);

                var filePathLength = localFileName.Length;
                var diff = filePathLength - MaxFileNameLength;

                if (diff <= ZeroValue)
                {
                    break;
                }

                // Removes diff + 1 characters and adds the one-character marker, a net cut of
                // diff. A 230-character path gives diff 12, so the name loses 13 characters, gains
                // "~" and the path reaches 218. If the name is shorter than diff + 1, Substring
                // throws ArgumentOutOfRangeException.
                name = name.Substring(0, name.Length - diff - 1) + CropMarker;
            }

            return localFileName;
        }

        public static string GetFullWebAttachmentLocalFileName(string folder, string fileName, int index, string versionLabel = null)
        {
            var name = Path.GetFileNameWithoutExtension(fileName);
            // The extension keeps its dot and is lower-cased: "my file.PDF" gives the name "my
            // file" and ".pdf".
            var fileExtension = Path.GetExtension(fileName).ToLower();

            // replace all unsupported characters as in web app for predictability
            name = WebUnsupportedCharacters.Replace(name, InvalidSymbolSubstitute);
            // After replacement "my file" is "my_file". Leading underscores and hyphens are
            // trimmed, and if nothing is left, as for "#!.pdf", the name becomes "NewDocument".
            var nameWithoutUnderscore =
                name.TrimStart(UnderscoreCharacter, HyphenCharacter);
            name = string.IsNullOrWhiteSpace(nameWithoutUnderscore) ? DefaultDocumentName : nameWithoutUnderscore;

            string indexPart, fullFileName, localFileName;
            while (true)
            {
                // Suffixes are "_" plus the version label, then "_" plus the index when it is
                // above 0, so label "2" and index 3 give "_2_3".
                indexPart = versionLabel != null ? string.Format(WebIndexPart, versionLabel) : string.Empty;
                if (index > ZeroValue)
                {
                    indexPart += string.Format(WebIndexPart, index);
                }

                // The trim branch is reached only after cropping empties name; then "_2_3" becomes
                // "2_3", so the file does not start with an underscore.
                fullFileName = name + (string.IsNullOrWhiteSpace(name) ? indexPart
                    .TrimStart(UnderscoreCharacter, HyphenCharacter) : indexPart) + fileExtension;
                localFileName = Path.Combine(folder, fullFileName);

                var nameDiff = fullFileName.Length - MaxWebAttachmentFileNameLength;
                var filePathLengthDiff = localFileName.Length - MaxFileNameLength;

                if (nameDiff <= ZeroValue && filePathLengthDiff <= ZeroValue)
                {
                    break;
                }

                // Cuts name by the larger overrun, with no crop marker. A 110-character file name
                // in a 200-character path loses 10 characters, and an overrun longer than name
                // makes Substring throw.
                name = name.Substring(0, name.Length - Math.Max(filePathLengthDiff, nameDiff));
            }

            return localFileName;
        }

        public static string GetFullLocalFileName(string folder, string filename, int index, string versionLabel = null)
        {
            string name;
            string extension;

            // separate filename using the presence of digits identifier and version
            var matchFilenameWithIdentifier = FileNamesWithBackIdentifier.Match(filename);
            // "Report 1111-2222-3333 v.2.docx" splits into "Report" and " 1111-2222-3333
            // v.2.docx", so added version and index parts land before the identifier.
            if (matchFilenameWithIdentifier.Success)
            {
                name = filename.Substring(0, matchFilenameWithIdentifier.Index);
                extension = matchFilenameWithIdentifier.Value;
            }
            else
            {
                name = Path.GetFileNameWithoutExtension(filename);
                // Expects filename to be a bare file name: for "a.b.txt" the name is "a.b" and the
                // remainder is ".txt".
                extension = filename.Substring(name.Length);
            }

            string fullFileName, localFileName;
            while (true)
            {
                // With versionLabel "3" and index 1, the split example becomes "Report v.3(1)
                // 1111-2222-3333 v.2.docx"; a blank label adds no version part.
                fullFileName = name +
                              (string.IsNullOrWhiteSpace(versionLabel) ? string.Empty : string.Format(VersionPart, versionLabel)) +
                              (index > ZeroValue ? string.Format(IndexPart, index) : string.Empty) +
                              extension;

                localFileName = Path.Combine(folder, fullFileName);

                var filePathLength = localFileName.Length;
                var diff = filePathLength - MaxFileNameLength;

                if (diff <= ZeroValue)
                {
                    break;
                }

                // Same net cut of diff as the format-based overload, marked with "~", and it
                // throws the same way when name is too short.
                name = name.Substring(0, name.Length - diff - 1) + CropMarker;
            }

            return localFileName;
        }

        public static string GetFileNameWithoutIdAndVersion(string filePath)
        {
            var fileName = GetFileNameRegexGroupText(filePath, "name");

            // "C:\docs\Report 1111-2222-3333 v.2.docx" gives "Report.docx", while a name fitting
            // neither layout, such as "C:\docs\Plain.docx", gives "Plain.docx".
            if (!string.IsNullOrWhiteSpace(fileName))
                filePath = fileName + Path.GetExtension(filePath);

            return Path.GetFileName(filePath);
        }

        public static string GetFileExtensionWithoutDot(this string fileName)
        {
            // Path.GetExtension returns ".docx" with its dot, an empty string when there is no
            // extension, and null for null input; only the first case is changed.
            var extWithDot = Path.GetExtension(fileName);

            if (!string.IsNullOrWhiteSpace(extWithDot)
                && extWithDot.StartsWith(ExtensionSeparator))
            {
                extWithDot = extWithDot.Substring(1);
            }

            return extWithDot;
        }

        public static string GetFileNameWithoutDot(this string fullFilepath)
        {
            // Removes identifier and version first, then the extension, so "C:\docs\Report
            // 1111-2222-3333 v.2.docx" gives "Report".
            return Path.GetFileNameWithoutExtension(GetFileNameWithoutIdAndVersion(fullFilepath));
        }

        public static string GetUnsavedFileName(string originalName, string extension)
        {
            // Uses the current local time. Normalize replaces characters invalid in file names,
            // such as '/' and ':', with '_'.
            var stringToRemove = DateTime.Now.ToString(DatetimeFormat);
            stringToRemove = Normalize(stringToRemove, UnderscoreCharacter.ToString());
            // The extension is appended as given, so it must include its dot; null or empty adds
            // nothing.
            return string.Format(UnsavedFileNameFormat, originalName, stringToRemove, (string.IsNullOrEmpty(extension) ? string.Empty: extension));
        }

        public static string BuildFileName(string fileName, string extension, int index)
        {
            // ("Report", ".docx", 2) gives "Report(2).docx", and index 0 gives "Report.docx".
            return $"{fileName}{(index > ZeroValue ? string.Format(IndexPart, index) : string.Empty)}{extension}";
        }

        public static string GetFullPath(string filePath)
        {
            try
            {
                return Path.GetFullPath(filePath);
            }
            catch (Exception)
            {
                // Any failure, such as an empty path, returns the input unchanged, so callers
                // cannot tell a resolved path from the fallback.
                return filePath;
            }            
        }

        public static bool IsTemplateFile(string documentExtension)
        {
            return TemplateExtensions.Contains(documentExtension, StringComparer.OrdinalIgnoreCase);
        }

        public static string CropIfExceedMaximumLengthWithoutCropMarker(string input)
        {
            // Unlike CropIfExceedMaximumLength, no marker is added, and long input is cut to
            // exactly 1000 characters.
            if (input.Length <= MaximumAllowedFileNameLengthWithoutExtension)
                return input;

            input = input.Substring(0, MaximumAllowedFileNameLengthWithoutExtension);
            return input;
        }

        public static bool IsMessageExtension(string extension)
        {
            // Trims dots from both sides before an ordinal, case-insensitive compare; a null
            // extension throws.
            return MessageExtensions.Any(i => string.Equals(i.Trim('.'), extension.Trim('.'), StringComparison.OrdinalIgnoreCase));
        }

        public static string GetDocumentIdFromFileName(string filePath)
        {
            // "Report 1111-2222-3333 v.2.1.docx" gives "1111-2222-3333", and the version reader
            // gives "2.1". Names that fit neither layout give an empty string.
            return GetFileNameRegexGroupText(filePath, "id");
        }

        public static string GetDocumentVersionLabelFromFileName(string filePath)
        {
            return GetFileNameRegexGroupText(filePath, "version");
        }

        private static string GetFileNameRegexGroupText(string filePath, string groupName)
        {
            // Only the file name is matched, so a folder part cannot break the ^ anchors.
            var fileName = Path.GetFileName(filePath);

            var fileNameMatch = FileNamesWithIdentifier.Match(fileName);
            if (fileNameMatch.Success)
            {
                // Both alternatives use the same group names, so the group holds the capture from
                // whichever layout matched. A group with no capture yields an empty string.
                var nameCaptures = fileNameMatch.Groups[groupName].Captures;
                if (nameCaptures.Count > 0)
                    return nameCaptures[0].ToString();
            }

            return string.Empty;
        }
    }
}
