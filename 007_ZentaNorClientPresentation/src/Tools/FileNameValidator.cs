/*
 * Static file-name checks that report problems as messages instead of throwing. ValidateFileName
 * returns Enterprise Library validation results keyed to FileName and stops at the first failure,
 * while ValidateAttachmentFileName gathers every failing check as plain strings. Both test invalid
 * file-name characters from the platform and reserved names through FileNameNormalization.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GongSolutions.Wpf.DragDrop.Utilities;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.Unity.Utility;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models;

namespace ZentaNor.Client.Presentation.Tools
{
    public static class FileNameValidator
    {
        /// <summary>
        /// Key placed on every result so it can be tied to the file name field.
        /// </summary>
        public const string KEY_FILENAME = "FileName";
        
        public static IList<ValidationResult> ValidateFileName(object objectToValidate, string documentName)
        {
            var validationResults = new List<ValidationResult>();
            // A null or empty name passes and yields an empty list.
            if (!string.IsNullOrEmpty(documentName))
            {
                // The checks are exclusive: a name over 200 characters is not also tested for
                // characters or reserved names, so at most one result comes back.
                if (documentName.Length > 200)
                {
                    validationResults.Add(new ValidationResult(string.Format(Common.Properties.Resources.LongFileNameWithExtension, 200), objectToValidate, KEY_FILENAME, null, null));
                }
                else if (documentName.Intersect(System.IO.Path.GetInvalidFileNameChars()).Any())
                {
                    validationResults.Add(new ValidationResult(Common.Properties.Resources.InvalidFileName, objectToValidate, KEY_FILENAME, null, null));
                }
                else if (FileNameNormalization.ValidateIfFileNameReserved(documentName))
                {
                    validationResults.Add(new ValidationResult(Common.Properties.Resources.ReservedFileName, objectToValidate, KEY_FILENAME, null, null));
                }
            }

            return validationResults;
        }

        /// <summary>
        /// Expects non-null name and extension, since both lengths are read at once.
        /// </summary>
        public static List<string> ValidateAttachmentFileName(string attachmentName, string attachmentExtensionWithoutDot, int maxAllowedNameLength)
        {
            var errorMessagesList = new List<string>();
            // Counts name, dot and extension: a 10-character name with a 3-character extension
            // gives 14, and with a limit of 12 the excess is 2, which the formatted message shows.
            var max_path_negotiated = attachmentName.Length + attachmentExtensionWithoutDot.Length + 1; //1 for the "."

            if (max_path_negotiated > maxAllowedNameLength)
            {
                var symbolsExcess = max_path_negotiated - maxAllowedNameLength;
                // An excess of exactly 1 uses a separate message with no count.
                if (symbolsExcess == 1)
                {
                    errorMessagesList.Add(Common.Properties.Resources.MaxLengthAttachmentNameMessageForOneCharacter);
                }
                else
                {
                    errorMessagesList.Add(string.Format(Common.Properties.Resources.MaxLengthAttachmentNameMessage, symbolsExcess));
                }
            }

            // Unlike ValidateFileName, these checks run even after a length failure, so several
            // messages can return; only the name, not the extension, is checked here.
            if (attachmentName.Intersect(System.IO.Path.GetInvalidFileNameChars()).Any())
            {
                errorMessagesList.Add(Common.Properties.Resources.InvalidFileName);
            }

            if (FileNameNormalization.ValidateIfFileNameReserved(attachmentName))
            {
                errorMessagesList.Add(Common.Properties.Resources.ReservedFileName);
            }

            return errorMessagesList;
        }
    }
}
