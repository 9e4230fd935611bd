/*
 * Conflict choices; DoNothing is 0, the default for a non-nullable field.
 */
namespace ZentaNor.Client.Common.Models
{
    public enum OnConflictBehavior
    {
        DoNothing,
        Resolve
    }
}
