/*
 * Builds display text for recent-document entries: a short label for buttons, a full label and a
 * description line. The label methods join name and extension with a dot, while the description
 * joins identifier and version. Each method returns null when its key field is missing.
 */
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.OutlookAddIn.Helpers
{
    public static class RecentDocumentsHelper
    {
        /// <summary>
        /// Longest name kept whole; anything longer is cut to this many characters.
        /// </summary>
        private const int RECENT_DOCUMENT_LABEL_MAX_LENGTH = 33;
        private const string RECENT_DOCUMENT_TRIMMED_LABEL_FORMAT = "{0}….{1}";
        private const string RECENT_DOCUMENT_LABEL_FORMAT = "{0}.{1}";
        private const string RECENT_DOCUMENT_WITH_VERSION_LABEL_FORMAT = "{0} v.{1}";
        
        /// <summary>
        /// A 40-character name with extension docx becomes the first 33 characters, then "…." and
        /// docx; a name of exactly 33 characters is shown whole.
        /// </summary>
        public static string GetTrimmedLabel(this DocumentVersionShortInfo recentDocumentData) 
        {
            // A null entry, or a name that is empty or whitespace, yields null instead of a label.
            if (string.IsNullOrWhiteSpace(recentDocumentData?.DocumentName))
            {
                return null;
            }
            if (recentDocumentData.DocumentName.Length <= RECENT_DOCUMENT_LABEL_MAX_LENGTH)
            {
                // A null extension formats as empty, which leaves the label ending in a dot.
                return string.Format(RECENT_DOCUMENT_LABEL_FORMAT,
                        recentDocumentData.DocumentName,
                        recentDocumentData.Extension);
            }
            return string.Format(RECENT_DOCUMENT_TRIMMED_LABEL_FORMAT,
                recentDocumentData.DocumentName.Substring(0, RECENT_DOCUMENT_LABEL_MAX_LENGTH),
                recentDocumentData.Extension);
        }

        /// <summary>
        /// Same null rule as the trimmed label, but the name is never shortened.
        /// </summary>
        public static string GetFullLabel(this DocumentVersionShortInfo recentDocumentData)
        {
            if (string.IsNullOrWhiteSpace(recentDocumentData?.DocumentName))
            {
                return null;
            }

            return string.Format(RECENT_DOCUMENT_LABEL_FORMAT,
                        recentDocumentData.DocumentName,
                        recentDocumentData.Extension);
        }

        /// <summary>
        /// Keyed on the identifier rather than the name, so an entry with a name but no identifier
        /// gets no description.
        /// </summary>
        public static string GetDescription(this DocumentVersionShortInfo recentDocumentData)
        {
            if (string.IsNullOrWhiteSpace(recentDocumentData?.DocumentIdentifier))
            {
                return null;
            }
            // With identifier D-12 and version 3, the result is "D-12 v.3"; without a version, it
            // is the identifier alone.
            if (!string.IsNullOrWhiteSpace(recentDocumentData.VersionLabel))
            {
                return string.Format(RECENT_DOCUMENT_WITH_VERSION_LABEL_FORMAT,
                    recentDocumentData.DocumentIdentifier,
                    recentDocumentData.VersionLabel);
            }
            return recentDocumentData.DocumentIdentifier;
        }
    }
}
