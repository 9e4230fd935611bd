namespace ZentaNor.Rest.Client.Enums
{
    /// <summary>
    /// Represents the operations to be performed on the default proxy object
    /// </summary>
    public enum ProxyOptions
    {
        NoProxy,
        Automatic,
        Manual
    }
}
