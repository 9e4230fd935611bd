namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    /// <summary>
    /// Helper class for testing webbrowser initialization
    /// </summary>
    public interface IWebBrowserHelper
    {
        /// <summary>
        /// The two Eo engine members act only when needed, as their names state. The other three
        /// take no condition.
        /// </summary>
        void Initialize();
        void Restart();
        void Shutdown();
        void ShutdownEoEngineIfNeeded();
        void PreInitializeEoEngineIfNeeded();
    }
}
