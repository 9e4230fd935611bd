/*
 * Queries whether offline mode is on and switches it on or off.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IOfflineModeManager
    {
        bool IsOfflineMode();
        void SwitchOfflineMode(bool isOffline);
    }
}
