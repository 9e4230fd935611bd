/*
 * Categories of validation failure, with Unknown as the zero default.
 */
namespace ZentaNor.DocumentImport.Enumerations
{
    public enum ValidationErrorType
    {
        Unknown,
        InvalidName,
        InvalidExtension,
        InvalidDates,
        InvalidProfiles,
        InvalidContentHash,
        InvalidEmailMetadata
    }
}
