/*
 * Values 0 to 3; Both equals 3, though the type is not marked Flags.
 */
namespace ZentaNor.Client.Common.Contracts.Infrastructure
{
    public enum OfflineModeNotification
    {
        None,
        Restored,
        Lost,
        Both
    }
}
