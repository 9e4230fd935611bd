/*
 * Pairs a legacy Docs row with its parsed XML profile. The constructor derives the values the
 * converter needs once: extension, UTC timestamps, content file path and envelope ID. These values
 * are read-only afterwards.
 */
namespace ZentaNor.LDService.Persistence.LegacyStorageContext
{
    using System;
    using System.Globalization;
    using System.IO;

    using ZentaNor.LDService.Persistence.LegacyStorageContext.XmlProfile;

    internal class LegacyDocument
    {
        public LegacyDocument(Doc document, EchoDoc legacyProfile)
        {
            Document = document;
            Profile = legacyProfile;

            Extension = GetExtensionWithoutDot(legacyProfile.FileName);
            // SERVERMOD is an OLE Automation day count; the result is only relabelled as UTC, not
            // converted.
            LastSavedUtc = DateTime.SpecifyKind(DateTime.FromOADate(legacyProfile.LastSaved), DateTimeKind.Utc);
            CreatedUtc = GetDateTimeUtc(legacyProfile.Created);
            ModifiedUtc = GetDateTimeUtc(legacyProfile.Modified);
            // The content file sits beside the profile: the profile's directory combined with
            // ECHOLOC.
            FilePath = Path.Combine(Path.GetDirectoryName(document.profile), legacyProfile.FileName);
            EnvelopeId = GetEnvelopeIdFromUrl(document.envUrl);
        }

        public Doc Document { get; private set; }

        public EchoDoc Profile { get; private set; }

        public string Extension { get; private set; }

        public string FilePath { get; private set; }

        public DateTime LastSavedUtc { get; private set; }

        public DateTime CreatedUtc { get; private set; }

        public DateTime ModifiedUtc { get; private set; }

        public string EnvelopeId { get; private set; }

        /// <summary>
        /// A parsed value that carries an offset is adjusted to UTC; null or unparseable text falls
        /// back to DateTime.MinValue marked UTC.
        /// </summary>
        private DateTime GetDateTimeUtc(string dateTimeString)
        {
            DateTime result;
            if (DateTime.TryParse(
                dateTimeString,
                CultureInfo.InvariantCulture,
                DateTimeStyles.AdjustToUniversal,
                out result))
            {
                return result;
            }

            return DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc);
        }

        /// <summary>
        /// For example "report.docx" gives "docx"; a name without an extension gives an empty
        /// string, and a null name gives null.
        /// </summary>
        private string GetExtensionWithoutDot(string fileName)
        {
            var extensionWithDot = Path.GetExtension(fileName);
            return extensionWithDot != null && extensionWithDot.StartsWith(".")
                ? extensionWithDot.Substring(1)
                : extensionWithDot;
        }

        /// <summary>
        /// Throws for a URL that is not absolute; for example an absolute path "/x/y" becomes
        /// ":x:y", with the leading delimiter included.
        /// </summary>
        private string GetEnvelopeIdFromUrl(string envelopeUrl)
        {
            // Envelope ID's Absolute URI Path is the same as Envelope ID, but has '/' delimiter,
            // so we need to change them back to ':'.
            return new Uri(envelopeUrl).AbsolutePath.Replace('/', ':');
        }
    }
}
