/*
 * Adds an audited overload to the proxy settings service: it saves the settings through the base,
 * then writes an audit entry with the user's name, the proxy option, host and port, and returns
 * the base result.
 */
using ZentaNor.LDService.Common.Models;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Dashboard.Models;
using ZentaNor.LDService.Dashboard.Services.Adapters;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.Properties;

namespace ZentaNor.LDService.SyncService.Dashboard.Adapters
{
    /// <summary>
    /// The proxy settings, writing the changes that a dashboard user makes into the audit log.
    /// </summary>
    public class ProxyServiceAdapter : ProxyService, IProxyServiceAdapter
    {
        private readonly NLog.ILogger auditLogger;

        public ProxyServiceAdapter(IOperationalDradaZosFactory clientsFactory, IServiceSettingsManager serviceSettingsManager, ILoggerProvider loggerProvider)
            : base(clientsFactory, serviceSettingsManager)
        {
            auditLogger = loggerProvider.Audit;
        }

        public bool SetProxySettings(ProxyModel proxySettings, string userName)
        {
            // The base returns whether the settings were saved.
            var saved = SetProxySettings(proxySettings);
            // The entry is written whether saved is true or false; only a thrown exception skips
            // it.
            auditLogger.LogAuditAction(userName, Resource.Audit_UpdateNetworkConfigurationKey,
                string.Format(Resource.Audit_UpdateNetworkConfiguration, proxySettings.ProxyOption, proxySettings.ProxyHost, proxySettings.ProxyPort));
            return saved;
        }
    }
}
