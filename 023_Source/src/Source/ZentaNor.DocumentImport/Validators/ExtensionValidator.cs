/*
 * Adds an InvalidExtension error when the document's Ext attribute differs from the entry's
 * extension, ignoring case; otherwise it returns an empty list.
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
    /// File extension specific document validator
    /// </summary>
    public class ExtensionValidator : IDocumentValidator
    {
        /// <inheritdoc />
        public IEnumerable<ValidationError> Validate(DocumentModel documentModel, FileSystemEntryEntity entity)
        {
            var validationErrors = new List<ValidationError>();
            // "PDF" and "pdf" pass; two nulls are equal, but null and an empty string differ.
            if (!string.Equals(documentModel.Attributes.Ext, entity.Extension, StringComparison.OrdinalIgnoreCase))
            {
                validationErrors.Add(
                    new ValidationError("Ext", entity.Extension, documentModel.Attributes.Ext, ValidationErrorType.InvalidExtension));
            }

            return validationErrors;
        }
    }
}
