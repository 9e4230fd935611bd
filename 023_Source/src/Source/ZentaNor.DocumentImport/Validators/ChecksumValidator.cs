/*
 * Compares the checksum algorithm and checksum that the uploaded document reports against the
 * values recorded on the import entry, and returns at most one InvalidContentHash error. The
 * algorithm names are compared first, ignoring case. The hash values are compared only when the
 * algorithms agree, with case-sensitive or case-insensitive ordinal comparison according to
 * ContentHashConfiguration.
 */
using System;
using System.Collections.Generic;
using EnsureThat;
using ZentaNor.DocumentImport.Configuration;
using ZentaNor.DocumentImport.DAL.Models;
using ZentaNor.DocumentImport.Enumerations;
using ZentaNor.DocumentImport.Exceptions;
using ZentaNor.DocumentImport.Interfaces;
using ZentaNor.DocumentUploader.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.DocumentImport.Validators
{
    /// <summary>
    /// Checksum specific document validator
    /// </summary>
    internal class ChecksumValidator : IDocumentValidator
    {
        private readonly IDocumentUploaderConfiguration documentUploaderConfiguration;
        private readonly ContentHashConfiguration contentHashConfiguration;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChecksumValidator" /> class.
        /// </summary>
        /// <param name="contentHashConfiguration">Content hash configuration</param>
        /// <param name="documentUploaderConfiguration">DocumentUploader configuration</param>
        public ChecksumValidator(
            ContentHashConfiguration contentHashConfiguration, IDocumentUploaderConfiguration documentUploaderConfiguration)
        {
            this.documentUploaderConfiguration = Ensure.Any.IsNotNull(documentUploaderConfiguration, nameof(documentUploaderConfiguration));
            this.contentHashConfiguration = Ensure.Any.IsNotNull(contentHashConfiguration, nameof(contentHashConfiguration));
        }

        /// <inheritdoc />
        public IEnumerable<ValidationError> Validate(DocumentModel documentModel, FileSystemEntryEntity entity)
        {
            var validationErrors = new List<ValidationError>();
            // Hashes made by different algorithms cannot be compared, so a mismatch here reports
            // only the algorithm and skips the hash check.
            if (!entity.FileProperties.ContentHashAlgorithm.Equals(documentModel.ChecksumAlgorithm, StringComparison.OrdinalIgnoreCase))
            {
                validationErrors.Add(new ValidationError(
                    "ChecksumAlgorithm", entity.FileProperties.ContentHashAlgorithm, documentModel.ChecksumAlgorithm,
                    ValidationErrorType.InvalidContentHash));
            }
            else if (!this.GetHashEqualityComparer().Equals(entity.FileProperties.ContentHash, documentModel.Checksum))
            {
                validationErrors.Add(
                    new ValidationError("Checksum", entity.FileProperties.ContentHash, documentModel.Checksum, ValidationErrorType.InvalidContentHash));
            }

            return validationErrors;
        }

        /// <summary>
        /// When CaseSensitive is true, Ordinal treats "AB12" and "ab12" as different. When it is
        /// false, they match, which lets hex digests in either case pass.
        /// </summary>
        private IEqualityComparer<string> GetHashEqualityComparer()
        {
            return this.contentHashConfiguration.CaseSensitive ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase;
        }
    }
}
