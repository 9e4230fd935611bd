/*
 * Computes a SHA-256 or CRC-64/NVME checksum over a stream, reading from its current position to
 * its end, and can return it as raw bytes or as a Base64 or uppercase hex string. The string
 * overload first calls the byte overload, which picks the algorithm and hands CRC-64/NVME work to
 * Crc64NvmeHelper.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using ZentaNor.Checksum.Enumerations;
using ZentaNor.Checksum.Interfaces;

namespace ZentaNor.Checksum;

public class ChecksumProvider : IChecksumProvider
{
    public byte[] GetChecksum(Stream stream, ChecksumAlgorithm algorithm, CancellationToken cancellationToken)
    {
        // Any value outside the two enum members, such as a cast integer, throws
        // ArgumentOutOfRangeException before the stream is read.
        return algorithm switch
        {
            ChecksumAlgorithm.SHA256 => GetSHA256Checksum(stream),
            ChecksumAlgorithm.CRC64NVME => Crc64NvmeHelper.GetChecksum(stream, cancellationToken),
            _ => throw new ArgumentOutOfRangeException(nameof(algorithm), algorithm, null)
        };

        byte[] GetSHA256Checksum(Stream stream)
        {
            // A fresh hasher is created and disposed on each call, so calls share no state.
            using var sha256 = SHA256.Create();
            return sha256.ComputeHash(stream);
        }
    }

    public string GetChecksum(Stream stream, ChecksumAlgorithm algorithm, OutputStringFormat outputStringFormat, CancellationToken cancellationToken)
    {
        var checksum = GetChecksum(stream, algorithm, cancellationToken);

        switch (outputStringFormat)
        {
            case OutputStringFormat.Base64:
                return Convert.ToBase64String(checksum);
            case OutputStringFormat.Hex:
                // The capacity is two characters per byte, so a 32-byte SHA-256 digest gives 64
                // characters.
                var hexBuilder = new StringBuilder(checksum.Length * 2);
                foreach (var b in checksum)
                {
                    // Cancellation is checked once per byte while formatting.
                    cancellationToken.ThrowIfCancellationRequested();
                    // X2 always gives two uppercase digits, so 0x0A becomes "0A".
                    hexBuilder.AppendFormat("{0:X2}", b);
                }

                return hexBuilder.ToString();
            default:
                throw new ArgumentOutOfRangeException(nameof(outputStringFormat), outputStringFormat, null);
        }
    }
}
