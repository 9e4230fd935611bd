/*
 * Enums for search timing and for the field a search matches, each with explicit numeric values.
 */
namespace ZentaNor.Client.Presentation.Controls
{
    public enum SearchMode
    {
        Instant = 0,
        Delayed = 1
    }

    public enum SearchCriteria
    {
        Name = 0,
        ID = 1,
        ModifiedBy = 2,
        CreatedBy = 3,
        Everything = 4
    }
}
