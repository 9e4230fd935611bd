/*
 * Validates version, file and attachment names. The first two return Enterprise Library validation
 * results, while attachment validation returns plain strings and takes its length limit from the
 * caller.
 */
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface IFileNameValidator
{
    IList<ValidationResult> ValidateVersionName(object objectToValidate, string versionName);
    IList<ValidationResult> ValidateFileName(object objectToValidate, string documentName);
    List<string> ValidateAttachmentFileName(string attachmentName, string attachmentExtensionWithoutDot, int maxAllowedNameLength);
}
