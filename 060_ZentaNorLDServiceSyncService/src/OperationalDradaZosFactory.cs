/*
 * Creates and caches authenticated REST client adapters, keyed by credentials id, a hash of the
 * current proxy settings and an optional cabinet id. Clients are resolved from the container and
 * initialized against a host with proxy, tracing and user-agent settings. They are then given the
 * stored access token or a placeholder. Cache entries are Lazy wrappers in a MemoryCache with
 * sliding expiration, so concurrent requests for one key share a single construction. The
 * ManualResetEventSlim also serves as the monitor object: the clear methods hold it and reset the
 * event, while Get and Set lock the same object and wait on the event before touching the cache.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Runtime.Caching;
using System.Runtime.CompilerServices;
using System.Threading;
using EnsureThat;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Helpers;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.SyncService.Infrastructure.Extensions;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.Properties;
using NLog;
using SimpleInjector;

namespace ZentaNor.LDService.SyncService.Infrastructure
{
    public class OperationalDradaZosFactory : IOperationalDradaZosFactory, IDisposable
    {
        /// <summary>
        /// Cabinet-scoped clients are evicted after 300 seconds without access.
        /// </summary>
        private const int CabinetSlidingCacheExpirationSeconds = 300;

        // ReSharper disable once InconsistentNaming
        private static readonly Lazy<string> userAgent = new Lazy<string>(GetFullUserAgentName);
        /// <summary>
        /// Clients cached only by credentials are evicted after 60 seconds without access.
        /// </summary>
        private const int CredentialsSlidingCacheExpirationSeconds = 60;
        /// <summary>
        /// Placeholder token given to fresh clients, to credentials with no stored token, and to
        /// clients evicted by ClearCachedClients.
        /// </summary>
        private const string EmptyAccessToken = "not authorized";
        private const string USER_AGENT_FORMAT = "{0}/{1} {2}";
        /// <summary>
        /// Must produce the same leading text as GetKey so that prefix matching in
        /// ClearCachedClients finds every key for a given credentials id.
        /// </summary>
        private const string CredentialsKeyPart = "Cred:{0}";
        private const string CacheConfig = "DradaZoCache";

        // ReSharper disable once InconsistentNaming
        private readonly ManualResetEventSlim locker = new ManualResetEventSlim(true);
        /// <summary>
        /// Not readonly because ClearCache swaps in a new instance.
        /// </summary>
        private MemoryCache clientsCache;
        private readonly Container container;
        private readonly IIdentityManager identityManager;
        private readonly IServiceSettingsManager settingsManager;
        private readonly NLog.ILogger logger;

        public OperationalDradaZosFactory([NotNull] Container container, [NotNull] IIdentityManager identityManager, [NotNull] IServiceSettingsManager settingsManager, [NotNull] ILoggerProvider loggerProvider)
        {
            this.container = Ensure.Any.IsNotNull(container, nameof(container));
            this.identityManager = Ensure.Any.IsNotNull(identityManager, nameof(identityManager));
            this.settingsManager = Ensure.Any.IsNotNull(settingsManager, nameof(settingsManager));
            Ensure.Any.IsNotNull(loggerProvider, nameof(loggerProvider));
            logger = loggerProvider.Jobs;
            clientsCache = new MemoryCache(CacheConfig);
        }

        /// <summary>
        /// Returns a new, unauthenticated client that is not cached, configured with the current
        /// proxy settings.
        /// </summary>
        public IOperationalDradaZoAdapter GetOperationalDradaZo([NotNullOrWhiteSpace] string host)
        {
            Ensure.String.IsNotNullOrWhiteSpace(host, nameof(host));
            var proxySettings = settingsManager.GetProxySettings();

            return GetOperationalDradaZo(host, proxySettings);
        }

        public IOperationalDradaZoAdapter GetOperationalDradaZoForCabinet([NotNull] Persistence.LdServiceStorageContext.Models.Cabinet cabinet)
        {
            Ensure.Any.IsNotNull(cabinet, nameof(cabinet));

            return GetOrAdd(cabinet.CredentialsId, cabinet.Id, CabinetSlidingCacheExpirationSeconds);
        }

        public IOperationalDradaZoAdapter GetOperationalDradaZoForCredentials(int credentialsId)
        {
            Ensure.Comparable.IsGt(credentialsId, 0, nameof(credentialsId));

            return GetOrAdd(credentialsId, null, CredentialsSlidingCacheExpirationSeconds);
        }

        public void ClearCachedClients(int credentialsId)
        {
            // The trailing colon keeps ids distinct: for id 1 the prefix is "Cred:1:", which does
            // not match keys beginning "Cred:12:".
            var keyPrefix = string.Format(CredentialsKeyPart, credentialsId) + ":";
            // The monitor shuts out Get, Set and other clears for the whole removal. The event is
            // reset inside and set again in finally before the monitor is released.
            Monitor.Enter(locker);
            locker.Wait();

            try
            {
                locker.Reset();
                var keys = clientsCache
                    .Where(item => item.Key.StartsWith(keyPrefix))
                    .Select(item => item.Key)
                    .ToList();

                foreach (var key in keys)
                {
                    // Remove returns the stored Lazy or null. Only clients already constructed get
                    // the placeholder token, so code still holding them stops sending the old
                    // token; entries never constructed are simply dropped.
                    var client = (Lazy<IOperationalDradaZoAdapter>)clientsCache.Remove(key, null);

                    if (client != null && client.IsValueCreated)
                    {
                        client.Value.SetAuthorization(EmptyAccessToken);
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is logged and rethrown; finally still restores the event and
                // releases the monitor.
                logger.Debug(ex, Resource.OperationalDradaZosFactoryFailedToClearCachedClientsMessage, credentialsId);
                throw;
            }
            finally
            {
                locker.Set();
                Monitor.Exit(locker);
            }
        }

        public void ClearCache()
        {
            Monitor.Enter(locker);
            locker.Wait();
            try
            {
                locker.Reset();
                
                // The new cache is assigned before the old one is disposed, so the field never
                // refers to a disposed cache. Clients dropped this way keep their tokens, unlike
                // in ClearCachedClients.
                var oldCache = clientsCache;
                clientsCache = new MemoryCache(CacheConfig);
                oldCache.Dispose();
            }
            catch (Exception ex)
            {
                logger.Debug(ex, Resource.OperationalDradaZosFactoryFailedToClearCache);
                throw;
            }
            finally
            {
                locker.Set();
                Monitor.Exit(locker);
            }
        }

        private IOperationalDradaZoAdapter GetOperationalDradaZo(string host, Common.Models.ProxyModel proxySettings)
        {
            var client = container.GetInstance<IOperationalDradaZoAdapter>();

            // Every client starts with the placeholder token and its own CookieContainer. The
            // tracing, content-server and API-prefix flags come from EnvironmentHelper.
            client.Initialize(
                EmptyAccessToken,
                host,
                proxySettings.ConvertProxySettings(),
                EnvironmentHelper.EnableRestApiTracing,
                new CookieContainer(),
                userAgent.Value,
                useContentServer: EnvironmentHelper.EnableContentServer,
                useApiPrefix: EnvironmentHelper.UseApiPrefix);

            return client;
        }

        /// <summary>
        /// Example: credentials 7, proxy hash 42 and cabinet "c1" give "Cred:7:Proxy:42:Cab:c1",
        /// while a null cabinet gives "Cred:7:Proxy:42". A change in proxy settings therefore
        /// produces a new key, and old entries age out by sliding expiration.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static string GetKey(int credentialId, int proxyHash, string cabinetId) => 
            cabinetId == null
                ? $"Cred:{credentialId}:Proxy:{proxyHash}"
                : $"Cred:{credentialId}:Proxy:{proxyHash}:Cab:{cabinetId}";

        private IOperationalDradaZoAdapter GetOrAdd(int credentialsId, string cabinetId, int slidingExpirationSeconds)
        {
            // Credentials are loaded and the refresh token checked on every call, including cache
            // hits, so invalid credentials throw before a cached client is returned.
            var credentials = identityManager.GetCredentialsById(credentialsId);
            credentials.ThrowIfRefreshTokenNotValid();

            var proxySettings = settingsManager.GetProxySettings();
            var key = GetKey(credentialsId, proxySettings.GetProxyHash(), cabinetId);
            var operationalClient = Get(key);

            // The factory closure captures the credentials and proxy settings read above and runs
            // only if this call's Lazy wins insertion in Set.
            return operationalClient
                   ?? Set(key, slidingExpirationSeconds, () => GetAuthenticatedDradaZo(credentials, cabinetId, proxySettings));
        }

        private IOperationalDradaZoAdapter GetAuthenticatedDradaZo(Persistence.LdServiceStorageContext.Models.Credentials credentials, string cabinetId, Common.Models.ProxyModel proxySettings)
        {
            var operationalClient = GetOperationalDradaZo(credentials.HostSettings.HostName, proxySettings);

            // SetAuthorization rejects blank tokens, so a missing stored token is replaced by the
            // placeholder rather than causing a validation exception.
            var accessToken = string.IsNullOrWhiteSpace(credentials.AccessToken)
                ? EmptyAccessToken
                : credentials.AccessToken;

            operationalClient.SetAuthorization(accessToken, credentials.Id, cabinetId);

            return operationalClient;
        }

        private IOperationalDradaZoAdapter Get(string key)
        {
            object operationalClient;
            // Only the lookup happens under the lock. Lazy.Value is read after release, so a slow
            // first construction does not block other keys, and concurrent readers of one key wait
            // on that Lazy instead.
            lock (locker)
            {
                locker.Wait();
                operationalClient = clientsCache.Get(key);
            }

            return operationalClient == null
                ? null
                : ((Lazy<IOperationalDradaZoAdapter>)operationalClient).Value;
        }

        private IOperationalDradaZoAdapter Set(string key, int slidingExpirationSeconds, Func<IOperationalDradaZoAdapter> factory)
        {
            // The factory does not run here; it runs only when Value is first read.
            var value = new Lazy<IOperationalDradaZoAdapter>(factory);
            var policy = new CacheItemPolicy
            {
                SlidingExpiration = TimeSpan.FromSeconds(slidingExpirationSeconds),
            };

            object newValue;
            lock (locker)
            {
                locker.Wait();
                // AddOrGetExisting returns null when this call's value was inserted, or the entry
                // already stored under the key.
                newValue = clientsCache.AddOrGetExisting(key, value, policy);
            }

            if (newValue != null)
            {
                // Another caller inserted first, so its client is used and this call's Lazy is
                // discarded without running the factory.
                return ((Lazy<IOperationalDradaZoAdapter>)newValue).Value;
            }

            try
            {
                // This call inserted the entry, so it runs the factory itself.
                return value.Value;
            }
            catch (Exception ex)
            {
                lock (locker)
                {
                    // The failed entry is removed so a later request builds a new client instead
                    // of reusing a Lazy that has cached the exception.
                    clientsCache.Remove(key);
                }
                logger.Debug(ex, Resource.OperationalDradaZosFactoryFailedToInitializeClientMessage, key);
                throw;
            }
        }

        /// <summary>
        /// Disposes the event, the current cache and the injected container as well.
        /// </summary>
        public void Dispose()
        {
            locker?.Dispose();
            clientsCache?.Dispose();
            container?.Dispose();
        }

        /// <summary>
        /// Evaluated once, on the first read of userAgent. It fills USER_AGENT_FORMAT with a fixed
        /// product token, the application version and OS information.
        /// </summary>
        private static string GetFullUserAgentName() =>
            string.Format(USER_AGENT_FORMAT, "valsaLia", EnvironmentHelper.AppVersion, EnvironmentHelper.OsInfo);
    }
}
