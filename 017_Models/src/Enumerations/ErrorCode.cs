/*
 * Item error codes numbered upward by one from None = 0, so FileTooBigForDestination is 13. A new
 * ImportSessionItem's ErrorCode therefore defaults to None.
 */
namespace ZentaNor.DocumentImport.Contracts.Enumerations
{
    public enum ErrorCode
    {
        None,
        Unknown,
        TooManySubfolders,
        ZeroSizeFile,
        FileTooBig,
        InvalidFileExtension,
        ParentFolderFailedToCreate,
        InvalidMetadata,
        InvalidProfiles,
        RetriesExhausted,
        EmptyFolder,
        ParentFolderRetriesExhausted,
        EmptyFileExtension,
        FileTooBigForDestination
    }
}
