/*
 * Computes CRC-64/NVME over a stream in 4096-byte chunks, passing each chunk and the running value
 * to Crc.crc64nvme, then returns the 8-byte result in big-endian order.
 */
using System;
using System.IO;
using System.Threading;
using Aws.Crt.Checksums;

namespace ZentaNor.Checksum;

internal static class Crc64NvmeHelper
{
    public static byte[] GetChecksum(Stream stream, CancellationToken cancellationToken)
    {
        var buffer = new byte[4096];

        // An empty stream never calls crc64nvme and yields eight zero bytes.
        UInt64 crc64Checksum = 0;

        while (true)
        {
            var bytesRead = stream.Read(buffer, 0, buffer.Length);
            if (bytesRead <= 0) break;

            // Cancellation is checked after each read that returned data, before that chunk is
            // hashed.
            cancellationToken.ThrowIfCancellationRequested();

            if (buffer.Length == bytesRead)
            {
                crc64Checksum = Crc.crc64nvme(buffer, crc64Checksum);
            }
            else
            {
                // A short read is copied to an exact-length array, since crc64nvme takes the whole
                // array and would otherwise hash stale bytes left from earlier reads.
                var bytes = new byte[bytesRead];
                Array.Copy(buffer, bytes, bytesRead);

                crc64Checksum = Crc.crc64nvme(bytes, crc64Checksum);
            }
        }

        return GetBytes(crc64Checksum);
    }

    private static byte[] GetBytes(UInt64 checksum)
    {
        var bytes = BitConverter.GetBytes(checksum);

        // On little-endian machines the bytes are reversed, so 0x0102030405060708 becomes 01 02 03
        // 04 05 06 07 08.
        if (BitConverter.IsLittleEndian)
        {
            Array.Reverse(bytes); // Convert to Big Endian
        }

        return bytes;
    }
}
