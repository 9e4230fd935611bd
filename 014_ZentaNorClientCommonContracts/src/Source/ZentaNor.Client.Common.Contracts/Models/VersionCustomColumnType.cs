/*
 * Selects whether a custom column reads the official version, the current version or the document.
 */
namespace ZentaNor.Client.Common.Contracts.Models
{
    public enum VersionCustomColumnType
    {
        OfficialVersion,
        CurrentVersion,
        Document
    }
}
