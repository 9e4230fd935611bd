/*
 * Hands out API clients by host, by cabinet or by credentials id, and can drop the cached clients
 * of one credentials id or all of them.
 */
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;

namespace ZentaNor.LDService.SyncService.Infrastructure.Interfaces
{
    public interface IOperationalDradaZosFactory
    {
        IOperationalDradaZoAdapter GetOperationalDradaZo(string host);

        IOperationalDradaZoAdapter GetOperationalDradaZoForCabinet(Cabinet cabinet);

        IOperationalDradaZoAdapter GetOperationalDradaZoForCredentials(int credentialsId);

        void ClearCachedClients(int credentialsId);

        void ClearCache();
    }
}
