/*
 * Two database connection kinds. Direct is the default.
 */
namespace ZentaNor.Client.Common.Contracts.Enums
{
    public enum DataBaseConnectionType
    {
        Direct,
        Shared,
    }
}
