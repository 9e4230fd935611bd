/*
 * Sync direction: None is 0, OneWay 1 and TwoWay 2.
 */
namespace ZentaNor.Rest.Contracts.Enums.V1
{
    public enum NDSyncMode
    {
        None = 0,
        OneWay = 1,
        TwoWay = 2
    }
}
