/*
 * Adapts the client's offline mode manager to the ndClick contract, so ndClick code gets the
 * client's own answer without depending on a client type.
 */
using ZentaNor.NdClick.Contracts.Interfaces;
using ClientOfflineModeManager = ZentaNor.Client.Common.Contracts.Interfaces.IOfflineModeManager;

namespace ZentaNor.NdClickClient.BusinessLogic.Infrastructure.ConcreteClasses
{
    /// <summary>
    /// ndClick is offline when the client is.
    /// </summary>
    public class OfflineModeManager : IOfflineModeManager
    {
        private readonly ClientOfflineModeManager offlineModeManager;

        public OfflineModeManager(ClientOfflineModeManager offlineModeManager)
        {
            this.offlineModeManager = offlineModeManager;
        }

        public bool IsOffline()
        {
            // Nothing is cached, so each call asks the client again and a switch into or out of
            // offline mode shows at once.
            return offlineModeManager.IsOfflineMode();
        }
    }
}
