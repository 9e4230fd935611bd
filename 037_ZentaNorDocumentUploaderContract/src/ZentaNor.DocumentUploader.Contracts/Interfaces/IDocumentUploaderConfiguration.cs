/*
 * Settings for uploads: part size, the checksum algorithm and its output format, and a minimum
 * document size named for multipart uploads.
 */
using ZentaNor.Checksum.Enumerations;

namespace ZentaNor.DocumentUploader.Contracts.Interfaces
{
    public interface IDocumentUploaderConfiguration
    {
        long PartSize { get; }
        ChecksumAlgorithm ChecksumAlgorithm { get; }
        OutputStringFormat ChecksumOutputFormat { get; }
        long MultipartUploadMinDocSize { get; }
    }
}
