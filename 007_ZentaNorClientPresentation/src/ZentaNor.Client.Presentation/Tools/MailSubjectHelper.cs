using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Presentation.Properties;

namespace ZentaNor.Client.Presentation.Tools
{
    /// <summary>
    /// The names e-mails are saved under: the subject without the .msg extension, and the message text (the .eml body of a
    /// message) marked by a prefix while it is listed beside the attachments.
    /// </summary>
    public static class MailSubjectHelper
    {
        public const string MessageTextIdentifier = "Message text - ";

        public static string GetEmailNameWithoutExtension(string emailName)
        {
            return !string.IsNullOrEmpty(emailName) && emailName.EndsWith(FileNameNormalization.MsgExtension, StringComparison.OrdinalIgnoreCase)
                ? emailName.Substring(0, emailName.Length - FileNameNormalization.MsgExtension.Length)
                : emailName;
        }

        public static bool HasMessageTextExtension(string fileName)
        {
            return string.Equals(Path.GetExtension(fileName), FileNameNormalization.EmlExtension, StringComparison.OrdinalIgnoreCase);
        }

        public static string GetMessageFileName(string fileName, bool isMessageText)
        {
            return isMessageText && !IsSubjectStartedWithMessageTextIdentifier(fileName) ? MessageTextIdentifier + fileName : fileName;
        }

        public static bool IsSubjectStartedWithMessageTextIdentifier(string subject)
        {
            return subject != null && subject.StartsWith(MessageTextIdentifier, StringComparison.Ordinal);
        }

        public static string GetSubjectWithoutMessageTextIdentifier(string subject)
        {
            return IsSubjectStartedWithMessageTextIdentifier(subject) ? subject.Substring(MessageTextIdentifier.Length) : subject;
        }

        /// <summary>
        /// Checks that a subject can name the saved e-mail's file: not empty, no characters a file name cannot hold, not a
        /// name Windows reserves.
        /// </summary>
        public static bool ValidateSubject(string subject, bool containsMessageTextIdentifier, out List<string> errors)
        {
            var name = containsMessageTextIdentifier ? GetSubjectWithoutMessageTextIdentifier(subject) : subject;
            errors = new List<string>();

            if (string.IsNullOrWhiteSpace(name) || name.Any(character => Path.GetInvalidFileNameChars().Contains(character)))
            {
                errors.Add(Resources.DocumentRenameInvalidName);
            }
            else if (FileNameNormalization.ValidateIfFileNameReserved(name))
            {
                errors.Add(Resources.DocumentRenameReservedFileName);
            }

            return !errors.Any();
        }
    }
}
