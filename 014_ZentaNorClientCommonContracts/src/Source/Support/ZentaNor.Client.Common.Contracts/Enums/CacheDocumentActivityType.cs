/*
 * Eight cache document activity values, numbered 0 to 7, with no aliases.
 */
namespace ZentaNor.Client.Common.Contracts.Enums
{
    public enum CacheDocumentActivityType
    {
        Delete,
        UpdateMetaData,
        UpdateMetaDataAndContent,
        Deleting,
        Download,
        Downloading,
        EditMetaData,
        Updating
    }
}
