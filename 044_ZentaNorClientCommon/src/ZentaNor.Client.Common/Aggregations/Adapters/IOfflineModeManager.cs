/*
 * Exposes two bool checks: integration disabled, as a method, and authentication, as a property.
 */
namespace ZentaNor.Client.Common.Interfaces
{
    public interface IOfflineModeManager
    {
        bool IsIntegrationDisabled();
        bool IsAuthenticated { get; }
    }
}
