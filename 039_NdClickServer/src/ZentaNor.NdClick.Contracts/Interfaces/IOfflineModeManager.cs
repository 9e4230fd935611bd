/*
 * Contract that answers whether ndClick is offline at the moment.
 */
namespace ZentaNor.NdClick.Contracts.Interfaces
{
    public interface IOfflineModeManager
    {
        bool IsOffline();
    }
}
