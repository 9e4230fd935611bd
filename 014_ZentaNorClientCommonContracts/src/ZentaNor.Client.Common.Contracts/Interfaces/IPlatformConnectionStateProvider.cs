namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IPlatformConnectionStateProvider
    {
        /// <summary>
        /// bypassOfflineMode defaults to false, so it has to be passed as true to leave offline
        /// mode out of the check.
        /// </summary>
        bool IsIntegrationDisabled(bool bypassOfflineMode = false);

        /// <summary>
        /// Returns true if client is currently authenticated with ZentaNor
        /// </summary>
        /// <returns>true if client is currently authenticated with ZentaNor</returns>
        bool IsClientAuthenticated();
    }
}
