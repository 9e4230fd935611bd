/*
 * Checks file, version and attachment names and returns error messages from resources. The file
 * and version checks run in a fixed order: length, invalid characters, then reserved names for
 * file names. Each check is skipped once the list holds a result, so at most one ValidationResult
 * comes back. The attachment check instead collects every problem found. The protected virtual
 * checks and the error-message property let subclasses change individual rules.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DecoratorAddin.Attributes;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Properties;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace ZentaNor.Client.Common.Helpers
{
    // ReSharper disable once UnusedMember.Global
    [Ignore]
    public class FileNameValidator : IFileNameValidator
    {
        /// <summary>
        /// Property keys placed on each ValidationResult, naming which input failed.
        /// </summary>
        public const string KeyFilename = "FileName";
        public const string KeyVersionname = "VersionName";
        /// <summary>
        /// Used only for file names. The attachment check always uses Resources.InvalidFileName.
        /// </summary>
        protected virtual string InvalidFileNameErrorMessage => Resources.InvalidFileName;

        /// <summary>
        /// A null or empty version name returns an empty list, and reserved names are not checked
        /// here.
        /// </summary>
        public IList<ValidationResult> ValidateVersionName(object objectToValidate, string versionName)
        {
            var validatorResults = new List<ValidationResult>();
            if (!string.IsNullOrEmpty(versionName))
            {
                ValidateLength(versionName, Resources.LongVersionNameWithExtension, objectToValidate, KeyVersionname,
                    validatorResults);
                ValidateInvalidChars(versionName, Resources.InvalidVersionName, objectToValidate, KeyVersionname,
                    validatorResults);
            }
            return validatorResults;
        }

        public IList<ValidationResult> ValidateFileName(object objectToValidate, string documentName)
        {
            var validatorResults = new List<ValidationResult>();
            // A null or empty name yields no errors.
            if (!string.IsNullOrEmpty(documentName))
            {
                ValidateLength(documentName, Resources.LongFileNameWithExtension, objectToValidate, KeyFilename,
                    validatorResults);
                ValidateInvalidChars(documentName, InvalidFileNameErrorMessage, objectToValidate, KeyFilename,
                    validatorResults);
                ValidateReservedFileName(documentName, Resources.ReservedFileName, objectToValidate, KeyFilename,
                    validatorResults);
            }

            return validatorResults;
        }

        public List<string> ValidateAttachmentFileName(string attachmentName, string attachmentExtensionWithoutDot, int maxAllowedNameLength)
        {
            List<string> errorMessags = new List<string>();

            // Length counts the dot joining name and extension. For example, a 10-character name
            // with "docx" gives 15.
            var fullAttachmentName = attachmentName.Length + attachmentExtensionWithoutDot.Length + 1;
            if (fullAttachmentName > maxAllowedNameLength)
            {
                var characterCharCountToRemove = fullAttachmentName - maxAllowedNameLength;
                // One extra character gets its own message. For example, with 15 against a maximum
                // of 14 the overflow is 1, and against 12 it is 3, passed into the formatted
                // message.
                if (characterCharCountToRemove == 1)
                {
                    errorMessags.Add(Resources.MaxLengthAttachmentNameMessageForOneCharacter);
                }
                else
                {
                    errorMessags.Add(string.Format(Resources.MaxLengthAttachmentNameMessage,
                        characterCharCountToRemove));
                }
            }

            // Any character from the platform's invalid file-name set fails the check, whatever
            // its position.
            if (attachmentName.Intersect(Path.GetInvalidFileNameChars()).Any())
            {
                errorMessags.Add(Resources.InvalidFileName);
            }

            if (FileNameNormalization.ValidateIfFileNameReserved(attachmentName))
            {
                errorMessags.Add(Resources.ReservedFileName);
            }

            return errorMessags;
        }

        protected virtual void ValidateLength(string name, string errorMessage, object objectToValidate,
            string propertyKey, List<ValidationResult> validationResults)
        {
            // The maximum of 1000 is also passed as the {0} argument of the message.
            if (!validationResults.Any() && name.Length > 1000)
            {
                validationResults.Add(
                    new ValidationResult(
                        string.Format(errorMessage, 1000),
                        objectToValidate,
                        propertyKey,
                        null,
                        null));
            }
        }

        protected virtual void ValidateInvalidChars(string name, string errorMessage, object objectToValidate,
            string propertyKey, List<ValidationResult> validationResults)
        {
            // Skipped when an earlier check already failed, which keeps only the first error.
            if (!validationResults.Any() && name.Intersect(Path.GetInvalidFileNameChars()).Any())
            {
                validationResults.Add(
                    new ValidationResult(
                        errorMessage,
                        objectToValidate,
                        propertyKey,
                        null,
                        null));
            }
        }

        protected virtual void ValidateReservedFileName(string name, string errorMessage, object objectToValidate,
            string propertyKey, List<ValidationResult> validationResults)
        {
            // Runs last, after length and character checks, and is skipped if either already
            // failed.
            if (!validationResults.Any() && FileNameNormalization.ValidateIfFileNameReserved(name))
            {
                validationResults.Add(
                    new ValidationResult(
                        errorMessage,
                        objectToValidate,
                        propertyKey,
                        null,
                        null));
            }
        }
    }
}
