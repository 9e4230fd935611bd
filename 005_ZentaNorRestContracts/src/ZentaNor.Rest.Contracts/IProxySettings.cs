namespace ZentaNor.Rest.Contracts
{
    public interface IProxySettings
    {
        ProxyOptions ProxyOptionSetting { get; set; }

        string ProxyHost { get; set; }

        int ProxyPort { get; set; }

        void Reload();

        void Save();
    }

    /// <summary>
    /// Represents the operations to be performed on the default proxy object
    /// </summary>
    public enum ProxyOptions
    {
        NoProxy,
        Automatic,
        Manual,
        /// <summary>
        /// These are aliases with equal values, so switch labels for both Automatic and
        /// SystemSettings will not compile.
        /// </summary>
        SystemSettings = Automatic,
        ManualSettings = Manual,
        Proxy = Manual
    }
}
