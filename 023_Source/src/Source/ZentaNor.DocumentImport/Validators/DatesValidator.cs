/*
 * Checks that the document's Created and Modified attributes match the entry's creation time and
 * last-write time down to the millisecond. Each mismatch adds one InvalidDates error. For an email
 * that has a sent date, that date replaces the last-write time.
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
    /// Date specific document validator
    /// </summary>
    public class DatesValidator : IDocumentValidator
    {
        /// <inheritdoc />
        public IEnumerable<ValidationError> Validate(DocumentModel documentModel, FileSystemEntryEntity entity)
        {
            var validationErrors = new List<ValidationError>();

            if (!this.EqualsToMilliseconds(documentModel.Attributes.Created, entity.FileProperties.CreationTimeUtc))
            {
                validationErrors.Add(
                    new ValidationError("Created", entity.FileProperties.CreationTimeUtc, documentModel.Attributes.Created,
                        ValidationErrorType.InvalidDates));
            }

            // SentDate is used only when email properties exist and SentDate has a value;
            // otherwise the UTC last-write time is used.
            var entityTime = entity.EmailProperties?.SentDate ?? entity.FileProperties.LastWriteTimeUtc;

            if (!this.EqualsToMilliseconds(documentModel.Attributes.Modified, entityTime))
            {
                validationErrors.Add(
                    new ValidationError("Modified", entityTime, documentModel.Attributes.Modified, ValidationErrorType.InvalidDates));
            }

            return validationErrors;
        }

        /// <summary>
        /// Performs miliseconds comparison of dates
        /// </summary>
        /// <param name="first">First date</param>
        /// <param name="second">Second date</param>
        /// <returns>Flag which indicates whether dates are equal by milliseconds</returns>
        private bool EqualsToMilliseconds(DateTime first, DateTime second)
        {
            // A differing Kind fails even for the same instant, so a Utc value and an Unspecified
            // value never match.
            if (!first.Kind.Equals(second.Kind))
            {
                return false;
            }

            if (!first.Date.Equals(second.Date))
            {
                return false;
            }

            if (!first.Hour.Equals(second.Hour))
            {
                return false;
            }

            if (!first.Minute.Equals(second.Minute))
            {
                return false;
            }

            if (!first.Second.Equals(second.Second))
            {
                return false;
            }

            // Ticks below one millisecond are ignored: 10:00:00.1234 and 10:00:00.1238 are equal,
            // because both have millisecond 123.
            return first.Millisecond.Equals(second.Millisecond);
        }
    }
}
