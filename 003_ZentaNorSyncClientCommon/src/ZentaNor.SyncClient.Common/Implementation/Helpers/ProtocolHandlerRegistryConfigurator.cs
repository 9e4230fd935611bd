namespace ZentaNor.SyncClient.Common.Helpers
{
    /// <summary>
    /// Registers the application as the handler of its URL protocol (e.g. "ndsync:") for the current user. The browser
    /// hands the sign-in answer to the protocol, which starts the application with "pkceCallback=&lt;the answer&gt;".
    /// </summary>
    public static class ProtocolHandlerRegistryConfigurator
    {
        private const string CurrentUserRoot = "HKEY_CURRENT_USER";
        private const string ProtocolKeyFormat = @"Software\Classes\{0}";
        private const string OpenCommandSubkey = @"\shell\open\command";
        private const string UrlProtocolValueName = "URL Protocol";
        private const string OpenCommandFormat = "\"{0}\" \"pkceCallback=%1\"";

        public static void PrepareConfiguration(string protocolName, string applicationPath)
        {
            var protocolKey = string.Format(ProtocolKeyFormat, protocolName);

            RegistryManager.CreateRegistryKey(CurrentUserRoot, protocolKey, string.Empty, $"URL:{protocolName} Protocol");
            RegistryManager.CreateRegistryKey(CurrentUserRoot, protocolKey, UrlProtocolValueName, string.Empty);
            RegistryManager.CreateRegistryKey(CurrentUserRoot, protocolKey + OpenCommandSubkey, string.Empty,
                string.Format(OpenCommandFormat, applicationPath));
        }
    }
}
