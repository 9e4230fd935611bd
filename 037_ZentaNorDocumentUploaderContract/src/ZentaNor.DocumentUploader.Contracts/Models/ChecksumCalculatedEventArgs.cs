/*
 * Immutable event data for a computed checksum: the algorithm, the output format and the resulting
 * string.
 */
using ZentaNor.Checksum.Enumerations;

namespace ZentaNor.DocumentUploader.Contracts.Models
{
    public class ChecksumCalculatedEventArgs
    {
        /// <summary>
        /// All three values are fixed here, since the properties are get-only.
        /// </summary>
        public ChecksumCalculatedEventArgs(ChecksumAlgorithm checksumAlgorithm,
                                           OutputStringFormat checksumOutputStringFormat,
                                           string checksumString)
        {
            ChecksumAlgorithm = checksumAlgorithm;
            ChecksumOutputStringFormat = checksumOutputStringFormat;
            ChecksumString = checksumString;
        }

        public ChecksumAlgorithm ChecksumAlgorithm { get; }
        public OutputStringFormat ChecksumOutputStringFormat { get; }
        public string ChecksumString { get; }
    }
}
