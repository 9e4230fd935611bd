/*
 * Reads and writes the service's proxy settings through the settings manager. A save first
 * normalises the request, then skips identical settings and rejects a manual configuration with an
 * unusable host. The clients factory cache is cleared only after a save, so unchanged or rejected
 * requests leave it intact.
 */
using System;
using EnsureThat;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Enums;
using ZentaNor.LDService.Common.Models;
using ZentaNor.LDService.Dashboard.Services;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;

namespace ZentaNor.LDService.SyncService.Dashboard
{
	public class ProxyService : IProxyService
	{
		private readonly IOperationalDradaZosFactory clientsFactory;
		private readonly IServiceSettingsManager serviceSettingsManager;

		public ProxyService([NotNull] IOperationalDradaZosFactory clientsFactory, [NotNull] IServiceSettingsManager serviceSettingsManager)
		{
			Ensure.That(clientsFactory, nameof(clientsFactory)).IsNotNull();
			Ensure.That(serviceSettingsManager, nameof(serviceSettingsManager)).IsNotNull();

			this.clientsFactory = clientsFactory;
			this.serviceSettingsManager = serviceSettingsManager;
		}

		[NotNull]
		public ProxyModel GetProxySettings()
		{
			return serviceSettingsManager.GetProxySettings();
		}

		public bool SetProxySettings([NotNull] ProxyModel proxySettings)
		{
			Ensure.That(proxySettings, nameof(proxySettings)).IsNotNull();

			var oldSettings = serviceSettingsManager.GetProxySettings();

			// For non-manual options, host and port are copied from the stored settings (mutating
			// the caller's object), so stale fields never count as a change.
			if(proxySettings.ProxyOption != ServiceProxyOptions.ManualProxyConfiguration)
			{
				proxySettings.ProxyHost = oldSettings.ProxyHost;
				proxySettings.ProxyPort = oldSettings.ProxyPort;
			}

			// Identical settings report success without saving or clearing the cache.
			if(oldSettings.ProxyHost == proxySettings.ProxyHost &&
			   oldSettings.ProxyPort == proxySettings.ProxyPort &&
			   oldSettings.ProxyOption == proxySettings.ProxyOption)
			{
				return true;
			}

			if(proxySettings.ProxyOption == ServiceProxyOptions.ManualProxyConfiguration &&
			   Uri.CheckHostName(proxySettings.ProxyHost) == UriHostNameType.Unknown)
			{
				return false;
			}

			serviceSettingsManager.SetProxySettings(proxySettings);

			clientsFactory.ClearCache();
			return true;
		}
	}
}
