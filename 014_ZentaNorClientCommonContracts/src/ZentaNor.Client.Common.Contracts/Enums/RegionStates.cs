/*
 * Three states numbered 0 to 2; Normal is the default.
 */
namespace ZentaNor.Client.Common.Contracts.Enums
{
    public enum RegionStates
    {
        Normal,
        Minimized,
        Persist
    }
}
