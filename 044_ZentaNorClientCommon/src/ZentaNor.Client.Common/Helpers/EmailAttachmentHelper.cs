/*
 * Builds an email attachment file name from a document name, either as is or from a pattern of
 * macros for id, version and document name. The name macro is filled last with a document name
 * trimmed so the result stays within 255 characters, counting the pattern's fixed text and the
 * extension.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZentaNor.Client.Common.Helpers
{
    public class EmailAttachmentHelper : IEmailAttachmentHelper
    {
        private const int MaxAttachmentDisplayNameLength = 255;
        private const string AttachmentDisplayNameTrimmingMark = "~";

        private const string DocumentNameMacros = "%n";
        private const string DocumentIdMacros = "%i";
        private const string DocumentVersionMacros = "%v";
        private const string DocumentVersionWithSubversionMacros = "%vs";
        private const string DocumentVersionNameMacros = "%vn";

        public string GetAttachmentName(string pattern, string docName, string documentId, string versionLabel, string versionName)
        {
            if (string.IsNullOrEmpty(pattern))
            {
                // With no pattern, a null name is returned unchanged and names up to 255
                // characters are kept whole.
                if (docName?.Length > MaxAttachmentDisplayNameLength)
                {
                    var extension = Path.GetExtension(docName);
                    return GetDocumentNameForAttachment(docName, new List<string> { extension }) + extension;
                }
                return docName;
            }

            // Longer macros go first: %vn and %vs must be replaced before %v, or "%vs" would turn
            // into the short version followed by "s". %v keeps only the text before the first dot,
            // so "3.2" gives "3".
            var name = pattern
                .Replace(DocumentIdMacros, documentId)
                .Replace(DocumentVersionNameMacros, versionName ?? string.Empty)
                .Replace(DocumentVersionWithSubversionMacros, versionLabel)
                .Replace(DocumentVersionMacros, versionLabel?.Split('.')[0] ?? string.Empty);

            // The text around %n plus the extension sets the length budget. Pattern "%i_%n", id
            // "D1", document "x.pdf" gives parts "D1_", "" and ".pdf", 7 characters, leaving 248
            // for the name.
            var staticNameParts = name.Split(new[] { DocumentNameMacros }, System.StringSplitOptions.None).ToList();
            staticNameParts.Add(Path.GetExtension(docName));

            name = name.Replace(DocumentNameMacros, GetDocumentNameForAttachment(docName, staticNameParts));

            // The extension is always appended, so it must not be part of the pattern.
            return name + Path.GetExtension(docName);
        }

        private string GetDocumentNameForAttachment(string docName, List<string> staticNameParts)
        {
            var name = Path.GetFileNameWithoutExtension(docName);
            var macrosLength = staticNameParts.Sum(i => i?.Length ?? 0);
            var maxDocNameLength = MaxAttachmentDisplayNameLength - macrosLength;

            // A 300-character name with a 248 budget becomes its first 247 characters plus "~"; if
            // the budget leaves no room, only "~" remains.
            if (name.Length > maxDocNameLength)
            {
                var length = maxDocNameLength - AttachmentDisplayNameTrimmingMark.Length;
                name = (length > 0 ? name.Substring(0, length) : string.Empty) + AttachmentDisplayNameTrimmingMark;
            }

            return name;
        }
    }
}
