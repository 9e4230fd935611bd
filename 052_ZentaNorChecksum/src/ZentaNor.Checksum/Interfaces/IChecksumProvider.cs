/*
 * Contract for checksumming a stream with cancellation, giving either raw bytes or the same bytes
 * rendered as a Base64 or hex string.
 */
using System.IO;
using System.Threading;
using ZentaNor.Checksum.Enumerations;

namespace ZentaNor.Checksum.Interfaces;

public interface IChecksumProvider
{
    byte[] GetChecksum(Stream stream, ChecksumAlgorithm algorithm, CancellationToken cancellationToken);
    string GetChecksum(Stream stream, ChecksumAlgorithm algorithm, OutputStringFormat outputStringFormat, CancellationToken cancellationToken);
}
