/*
 * Validates Excel workbook file names, reusing the base file-name checks but with an
 * Excel-specific error message and character set.
 */
namespace ZentaNor.Client.ExcelAddIn
{
    using System.Linq;
    using System.Collections.Generic;
    using System.IO;
    using ZentaNor.Client.Common.Helpers;
    using Properties;
    using Microsoft.Practices.EnterpriseLibrary.Validation;

    public class ExcelFileNameValidator : FileNameValidator
    {
        protected override string InvalidFileNameErrorMessage => Resources.ExcelInvalidFileName;

        protected override void ValidateInvalidChars(string name, string errorMessage, object objectToValidate, string propertyKey, List<ValidationResult> validationResults)
        {
            // Skips when an earlier check already added a result, so at most one error is
            // reported; square brackets are rejected besides the system's invalid file-name
            // characters, so "Q[1]" fails.
            if (!validationResults.Any() && Path.GetInvalidFileNameChars().Concat(new[] { '[', ']' }).Intersect(name).Any())
            {
                // The tag and validator arguments are left null.
                validationResults.Add(new ValidationResult(errorMessage, objectToValidate, propertyKey, null, null));
            }
        }
    }
}
