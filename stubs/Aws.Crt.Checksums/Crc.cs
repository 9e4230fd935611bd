// Stand-in for Aws.Crt.Checksums.Crc (AWS CRT checksums): only the CRC-64/NVME that ZentaNor.Checksum calls.
// CRC-64/NVME: polynomial 0xAD93D23594C93659 (reflected 0x9A6C9329AC4BC9B5), init and final xor all ones,
// input and output reflected. The previous result chains the computation over consecutive buffers.
namespace Aws.Crt.Checksums
{
    public static class Crc
    {
        private const ulong ReflectedPolynomial = 0x9A6C9329AC4BC9B5;

        private static readonly ulong[] Table = CreateTable();

        public static ulong crc64nvme(byte[] buffer, ulong previousCrc64 = 0)
        {
            var crc = ~previousCrc64;
            foreach (var b in buffer)
            {
                crc = Table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }

            return ~crc;
        }

        private static ulong[] CreateTable()
        {
            var table = new ulong[256];
            for (ulong i = 0; i < 256; i++)
            {
                var crc = i;
                for (var bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ ReflectedPolynomial : crc >> 1;
                }

                table[i] = crc;
            }

            return table;
        }
    }
}
