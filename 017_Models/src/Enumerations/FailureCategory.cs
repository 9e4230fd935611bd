/*
 * Why an item failed; GenericError is 0, which is the default when no category is set.
 */
namespace ZentaNor.DocumentImport.Contracts.Enumerations
{
    public enum FailureCategory
    {
        GenericError,
        ParentFolderFailedToCreate,
        InvalidItem,
        Canceled,
        InvalidMetadata,
        InvalidProfileAttributes,
        RetriesExhausted,
        /// <summary>
        /// Shares the value 4 with InvalidMetadata, so the two compare equal and cannot both be
        /// switch cases.
        /// </summary>
        InvalidMatterCode = InvalidMetadata
    }
}
