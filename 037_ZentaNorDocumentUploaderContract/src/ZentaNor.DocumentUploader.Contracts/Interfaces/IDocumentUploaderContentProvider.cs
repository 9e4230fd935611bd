/*
 * Supplies a document's identifiers, its length in bytes and a readable stream of its content.
 */
using System.IO;

namespace ZentaNor.DocumentUploader.Contracts.Interfaces
{
    public interface IDocumentUploaderContentProvider
    {
        string SourceId { get; }
        string ContentId { get; }
        long Length { get; }

        Stream GetContentStream();
    }
}
