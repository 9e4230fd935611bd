/*
 * Chooses how the string overload renders the checksum bytes.
 */
namespace ZentaNor.Checksum.Enumerations;

public enum OutputStringFormat
{
    Base64,
    Hex
}
