/*
 * Chooses the algorithm that the checksum provider computes.
 */
namespace ZentaNor.Checksum.Enumerations;

public enum ChecksumAlgorithm
{
    SHA256,
    CRC64NVME
}
