/*
 * Loads the entry's import session and checks the document's custom attributes against the
 * session's profile attributes. An attribute is checked only when it is sent to the server without
 * defaulting to the current date, or when it appends the local path. Each checked attribute is
 * found on the document by its id plus a fixed offset. A missing attribute fails only when some
 * expected value is non-empty. A present attribute must have as many values as are expected, and
 * each of its values must be among the expected ones, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ZentaNor.DocumentImport.Contracts.Interfaces;
using ZentaNor.DocumentImport.DAL.Models;
using ZentaNor.DocumentImport.Enumerations;
using ZentaNor.DocumentImport.Exceptions;
using ZentaNor.DocumentImport.Extensions;
using ZentaNor.DocumentImport.Interfaces;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.DocumentImport.Validators
{
    /// <summary>
    /// Profile attributes specific document validator
    /// </summary>
    public class ProfileAttributesValidator : IDocumentValidator
    {
        /// <summary>
        /// Document custom-attribute ids equal the profile attribute id plus this offset; for
        /// example, profile attribute 7 is matched with custom attribute 1007.
        /// </summary>
        private const int AttributeIdentifierShift = 1000;

        private readonly IDocumentImportStorageService storageService;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProfileAttributesValidator" /> class.
        /// </summary>
        /// <param name="storageService">Document import storage service</param>
        public ProfileAttributesValidator(IDocumentImportStorageService storageService)
        {
            this.storageService = storageService;
        }

        /// <inheritdoc />
        public IEnumerable<ValidationError> Validate(DocumentModel documentModel, FileSystemEntryEntity entity)
        {
            var validationErrors = new List<ValidationError>();
            // Blocks on the async lookup. A missing session, or one without profile attributes,
            // yields no errors.
            var session = this.storageService.GetSessionAsync(entity.UserId, entity.ImportSessionId, CancellationToken.None).GetAwaiter().GetResult();

            if (session?.ProfileAttributes == null)
            {
                return validationErrors;
            }

            foreach (var attribute in session.ProfileAttributes)
            {
                // && binds tighter than ||, so an AppendLocalPath attribute is checked even when
                // it is not sent to the server.
                if (attribute.SendToServer && !attribute.DefaultToCurrentDate || attribute.AppendLocalPath)
                {
                    var expectedValues = attribute.GetDocumentAttributeExpectedValues(entity);
                    var customAttribute = documentModel.CustomAttributes
                        .FirstOrDefault(attr => attr.Id == attribute.Id + AttributeIdentifierShift);
                    if (customAttribute == null)
                    {
                        if (expectedValues.Any(value => !string.IsNullOrEmpty(value)))
                        {
                            // The literal text "null" stands as the actual value when the document
                            // lacks the attribute.
                            validationErrors.Add(
                                new ValidationError(attribute.Name, string.Join(" ; ", expectedValues), "null", ValidationErrorType.InvalidProfiles));
                        }
                    }
                    else
                    {
                        // Order is ignored: expected {x, y} and actual {Y, x} pass, but an actual
                        // list with one value fewer fails on the count.
                        if (customAttribute.Value.Count != expectedValues.Count || !customAttribute.Value.All(value =>
                            expectedValues.Contains(value, StringComparer.OrdinalIgnoreCase)))
                        {
                            validationErrors.Add(
                                new ValidationError(attribute.Name, string.Join(" ; ", expectedValues), string.Join(" ; ", customAttribute.Value),
                                    ValidationErrorType.InvalidProfiles));
                        }
                    }
                }
            }

            return validationErrors;
        }
    }
}
