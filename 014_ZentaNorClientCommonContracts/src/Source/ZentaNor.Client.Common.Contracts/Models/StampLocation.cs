/*
 * Chooses which pages receive a stamp; EachPage is value 0 and the default.
 */
namespace ZentaNor.Client.Common.Contracts.Models
{
    public enum StampLocation
    {
        EachPage,
        ExceptFirst,
        LastPage,
        None
    }
}
