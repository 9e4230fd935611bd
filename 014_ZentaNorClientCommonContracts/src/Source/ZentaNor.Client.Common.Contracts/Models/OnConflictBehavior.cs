/*
 * Chooses whether a conflict is left alone or resolved; DoNothing is the default.
 */
namespace ZentaNor.Client.Common.Contracts.Models
{
    public enum OnConflictBehavior
    {
        DoNothing,
        Resolve
    }
}
