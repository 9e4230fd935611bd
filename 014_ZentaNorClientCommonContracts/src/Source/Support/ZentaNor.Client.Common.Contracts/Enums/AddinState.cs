/*
 * Three add-in states. Enabled is 0, so it is the default value.
 */
namespace ZentaNor.Client.Common.Contracts.Enums
{
    public enum AddinState
    {
        Enabled,
        Disabled,
        None
    }
}
