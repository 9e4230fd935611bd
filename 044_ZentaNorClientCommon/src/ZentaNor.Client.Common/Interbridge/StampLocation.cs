/*
 * Stamp placements; EachPage is 0 and the default, while None comes last.
 */
namespace ZentaNor.Client.Common.Models
{
    public enum StampLocation
    {
        EachPage,
        ExceptFirst,
        LastPage,
        None
    }
}
