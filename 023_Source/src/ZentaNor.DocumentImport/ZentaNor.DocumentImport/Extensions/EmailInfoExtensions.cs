namespace ZentaNor.DocumentImport.Extensions
{
    using ZentaNor.DocumentImport.DAL.Models;
    using ZentaNor.EmailData.Contracts.Models;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;

    internal static class EmailInfoExtensions
    {
        /// <summary>
        /// These characters are removed outright, leaving no space behind. The list covers path
        /// separators, wildcards, tab and some typographic quotes, ellipsis and non-breaking space.
        /// </summary>
        private static readonly char[] ProhibitedChars = { '\\', '/', '<', '>', ':', '*', '?', '"', '|', '\t', '\x0085', '\x0093', '\x0094', '\x00A0', '…', '“', '”' };

        /// <summary>
        /// Regex.Escape keeps the backslash and other metacharacters literal inside the character
        /// class. The list must not gain ']' or '-', which Escape leaves as they are and which
        /// would end the class or form a range.
        /// </summary>
        private static readonly Regex ProhibitedCharsRegex = new Regex($"[{Regex.Escape(new string(ProhibitedChars))}]");
        /// <summary>
        /// Built without escaping, so this relies on the platform's invalid path characters holding
        /// nothing special inside a regex character class.
        /// </summary>
        private static readonly Regex InvalidPathCharsRegex = new Regex($"[{new string(Path.GetInvalidPathChars())}]");
        private const int MaxSubjectLength = 1000;

        internal static EmailProperties ToEmailProperties(this EmailInfo emailInfo)
        {
            // A null source yields null rather than an exception, so callers must handle a null
            // result.
            if (emailInfo is null)
            {
                return null;
            }

            return new EmailProperties
            {
                MessageId = emailInfo.MessageId,
                EmlConversationId = emailInfo.EmlConversationId,
                ConversationId = emailInfo.ConversationId,
                Subject = GetFormattedSubject(emailInfo.Subject),
                From = emailInfo.From,
                To = emailInfo.To,
                CC = emailInfo.CC,
                SentDate = emailInfo.SentDate?.ToUniversalTime(),
                Attachments = emailInfo?.Attachments?.Select(i => i.Name).ToList()
            };
        }
        
        /// <summary>
        /// We don't store Subject anywhere so far, but the subject might be used to generate
        /// annotations folder(s). Unfortunately subject may contain a lot of special characters.
        /// Since annotation folder path building is based on the import staging file, the only
        /// need we have to build proper folder names is to sanitize subject string.
        /// </summary>
        /// <param name="subject"></param>
        /// <returns>Sanitized subject string.</returns>
        private static string GetFormattedSubject(string subject)
        {
            // A null subject becomes an empty string, never null.
            if (subject == null)
            {
                return string.Empty;
            }

            // the subject will be used for folder naming
            // so we must remove prohibited chars
            subject = ProhibitedCharsRegex.Replace(subject, string.Empty);

            // remove invalid path chars replacing with space because the subject have a word boundary
            subject = InvalidPathCharsRegex.Replace(subject, " ");
            subject = subject.Trim();

            // Truncation runs after trimming, so a result cut at 1000 characters can still end in
            // a space.
            if (subject.Length > MaxSubjectLength)
            {
                subject = subject.Substring(0, MaxSubjectLength);
            }

            return subject;
        }
    }
}
