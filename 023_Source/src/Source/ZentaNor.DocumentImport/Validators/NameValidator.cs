/*
 * Adds an InvalidName error when the document's name differs from the entry's sanitized name;
 * otherwise it returns an empty list.
 */
using System;
using System.Collections.Generic;
using ZentaNor.DocumentImport.DAL.Models;
using ZentaNor.DocumentImport.Enumerations;
using ZentaNor.DocumentImport.Exceptions;
using ZentaNor.DocumentImport.Interfaces;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.DocumentImport.Validators
{
    /// <summary>
    /// File name specific document validator
    /// </summary>
    public class NameValidator : IDocumentValidator
    {
        /// <inheritdoc />
        public IEnumerable<ValidationError> Validate(DocumentModel documentModel, FileSystemEntryEntity entity)
        {
            var validationErrors = new List<ValidationError>();
            // The comparison is ordinal and case-sensitive, so "Report.pdf" against "report.pdf"
            // fails. The sanitized name is used, not the original one.
            if (!string.Equals(documentModel.Attributes.Name, entity.SanitizedName))
            {
                validationErrors.Add(
                    new ValidationError("Name", entity.SanitizedName, documentModel.Attributes.Name, ValidationErrorType.InvalidName));
            }

            return validationErrors;
        }
    }
}
