/*
 * Checks an uploaded email's From, To, CC, Subject and attachment names against the metadata
 * recorded on the import entry, and adds one InvalidEmailMetadata error per failing field. Each
 * text field is compared ignoring case, and only when the entry holds a non-empty value, so a
 * blank local field never fails. For attachments, every locally recorded name must appear among
 * the document's attachment names. Extra names on the document side are allowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.DocumentImport.DAL.Models;
using ZentaNor.DocumentImport.Enumerations;
using ZentaNor.DocumentImport.Exceptions;
using ZentaNor.DocumentImport.Extensions;
using ZentaNor.DocumentImport.Interfaces;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.DocumentImport.Validators
{
    /// <summary>
    /// Email metadata specific document validator
    /// </summary>
    public class EmailMetadataValidator : IDocumentValidator
    {
        /// <inheritdoc />
        public IEnumerable<ValidationError> Validate(DocumentModel documentModel, FileSystemEntryEntity entity)
        {
            var validationErrors = new List<ValidationError>();
            // An entry without an email extension, or with no parsed email properties, passes with
            // an empty list.
            if (!entity.HasEmailExtension() || entity.EmailProperties == null)
            {
                return validationErrors;
            }

            // The entry's value is the expected value, and the document's value is the actual
            // value, in each error below.
            if (!string.IsNullOrEmpty(entity.EmailProperties.From) &&
                !string.Equals(documentModel.Email.From, entity.EmailProperties.From, StringComparison.OrdinalIgnoreCase))
            {
                validationErrors.Add(
                    new ValidationError("From", entity.EmailProperties.From, documentModel.Email.From, ValidationErrorType.InvalidEmailMetadata));
            }

            if (!string.IsNullOrEmpty(entity.EmailProperties.To) &&
                !string.Equals(documentModel.Email.To, entity.EmailProperties.To, StringComparison.OrdinalIgnoreCase))
            {
                validationErrors.Add(
                    new ValidationError("To", entity.EmailProperties.To, documentModel.Email.To, ValidationErrorType.InvalidEmailMetadata));
            }

            if (!string.IsNullOrEmpty(entity.EmailProperties.CC) &&
                !string.Equals(documentModel.Email.CC, entity.EmailProperties.CC, StringComparison.OrdinalIgnoreCase))
            {
                validationErrors.Add(
                    new ValidationError("CC", entity.EmailProperties.CC, documentModel.Email.CC, ValidationErrorType.InvalidEmailMetadata));
            }

            if (!string.IsNullOrEmpty(entity.EmailProperties.Subject) &&
                !string.Equals(documentModel.Email.Subject, entity.EmailProperties.Subject, StringComparison.OrdinalIgnoreCase))
            {
                validationErrors.Add(
                    new ValidationError("Subject", entity.EmailProperties.Subject, documentModel.Email.Subject, ValidationErrorType.InvalidEmailMetadata));
            }

            // The check runs only when the entry recorded at least one attachment.
            if (entity.EmailProperties.Attachments?.Any() == true)
            {
                if (documentModel.Email.Attachments?.Any() == true)
                {
                    var attachments = documentModel.Email.Attachments.Select(a => a.Name);
                    // Except uses default case-sensitive string equality. Example: local {a.pdf,
                    // b.doc} against document {a.pdf} leaves b.doc, which is an error. Local
                    // {a.pdf} against document {a.pdf, c.txt} passes.
                    if (entity.EmailProperties.Attachments.Except(attachments).Count() != 0)
                    {
                        validationErrors.Add(
                            new ValidationError("Attachments", entity.EmailProperties.Attachments, documentModel.Email.Attachments,
                                ValidationErrorType.InvalidEmailMetadata));
                    }
                }
                else
                {
                    // The entry has attachments but the document lists none, or its list is null.
                    validationErrors.Add(
                        new ValidationError("Attachments", entity.EmailProperties.Attachments, documentModel.Email.Attachments,
                            ValidationErrorType.InvalidEmailMetadata));
                }
            }

            return validationErrors;
        }
    }
}
