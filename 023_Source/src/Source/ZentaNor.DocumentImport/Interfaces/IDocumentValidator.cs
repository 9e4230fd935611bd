/*
 * Compares a server document model with its import entry and yields each mismatch as a validation
 * error.
 */
using System.Collections.Generic;
using ZentaNor.DocumentImport.DAL.Models;
using ZentaNor.DocumentImport.Exceptions;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.DocumentImport.Interfaces
{
    public interface IDocumentValidator
    {
        IEnumerable<ValidationError> Validate(
            DocumentModel documentModel,
            FileSystemEntryEntity entity);
    }
}
