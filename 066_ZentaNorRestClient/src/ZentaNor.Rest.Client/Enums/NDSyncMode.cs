namespace ZentaNor.Rest.Client.Enums
{
    public enum NDSyncMode
    {
        None = 0,
        OneWay = 1,
        TwoWay = 2
    }
}
