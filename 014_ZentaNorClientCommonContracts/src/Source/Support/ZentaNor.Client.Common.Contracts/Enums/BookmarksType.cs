/*
 * Two bookmark kinds. Headings is 0 and the default.
 */
namespace ZentaNor.Client.Common.Contracts.Enums
{
    public enum BookmarksType
    {
        Headings,
        WordBookmarks
    }
}
