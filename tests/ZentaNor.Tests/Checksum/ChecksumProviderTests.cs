/*
 * Checks ChecksumProvider.GetChecksum against fixed digests. SHA-256 and CRC64NVME of the ASCII
 * string "123456789" are each checked in Hex (upper-case) and Base64 output. A CRC64NVME over
 * 10000 bytes spans more than one read buffer, so a mistake in carrying the running CRC from one
 * read to the next would change the result.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;
using ZentaNor.Checksum;
using ZentaNor.Checksum.Enumerations;

namespace ZentaNor.Tests.Checksum
{
    // Job F3: the checksums that go with an upload.
    public class ChecksumProviderTests
    {
        [Theory]
        [InlineData(ChecksumAlgorithm.SHA256, OutputStringFormat.Hex, "15E2B0D3C33891EBB0F1EF609EC419420C20E320CE94C65FBC8C3312448EB225")]
        [InlineData(ChecksumAlgorithm.SHA256, OutputStringFormat.Base64, "FeKw08M4keuw8e9gnsQZQgwg4yDOlMZfvIwzEkSOsiU=")]
        [InlineData(ChecksumAlgorithm.CRC64NVME, OutputStringFormat.Hex, "AE8B14860A799888")]
        [InlineData(ChecksumAlgorithm.CRC64NVME, OutputStringFormat.Base64, "rosUhgp5mIg=")]
        public void ChecksumOfTheCheckString(ChecksumAlgorithm algorithm, OutputStringFormat format, string expected)
        {
            using (var stream = new MemoryStream(Encoding.ASCII.GetBytes("123456789")))
            {
                Assert.Equal(expected, new ChecksumProvider().GetChecksum(stream, algorithm, format, CancellationToken.None));
            }
        }

        /// <summary>
        /// The bytes cycle through 0..250. Since 4096 mod 251 is 80, each buffer starts at a
        /// different point in the cycle, and no buffer repeats the bytes of the one before it.
        /// </summary>
        [Fact]
        public void Crc64IsChainedOverFullAndPartialBuffers()
        {
            // 10000 bytes: two full 4096-byte buffers and a partial one
            var data = Enumerable.Range(0, 10000).Select(i => (byte)(i % 251)).ToArray();

            using (var stream = new MemoryStream(data))
            {
                Assert.Equal("0F6D83FE313FBDBA", new ChecksumProvider().GetChecksum(stream, ChecksumAlgorithm.CRC64NVME, OutputStringFormat.Hex, CancellationToken.None));
            }
        }
    }
}
