/*
 * Creates one operational client for the current authentication and proxy settings, caches it, and
 * returns it wrapped in a request result. CreateDradaZo reads the authentication information and
 * passes the token, host and proxy settings to GetConnectionDradaZo. That method reuses the cached
 * client until a hash of those settings changes. When it does, it resolves a new client from the
 * Unity container and initializes it.
 */
using System;

using ZentaNor.LorsaZa.Application.Authentification;
using ZentaNor.LorsaZa.Application.LorsaZaPlatformApi.Interfaces;
using ZentaNor.LorsaZa.Common.Enums;
using ZentaNor.LorsaZa.Common.Extensions;
using ZentaNor.LorsaZa.Common.Infrastructure;
using ZentaNor.LorsaZa.Common.Interfaces;
using ZentaNor.LorsaZa.Common.Models;
using ZentaNor.Rest.Client;
using ZentaNor.Rest.Client.DTO;
using Unity;
using CookieContainer = ZentaNor.Client.Common.Infrastructure.CookieContainer;
using IExceptionLogger = ZentaNor.Client.Common.Contracts.Interfaces.IExceptionLogger;

namespace ZentaNor.LorsaZa.Application.NdPlatformApi
{
    public class LorsaZaOperationalDradaZoCreator : IOperationalDradaZoCreator
    {
        private readonly object _lockerForCreationOfDradaZo = new object();
        private readonly IUnityContainer _unityContainer;
        private readonly IAuthenticationProvider _authenticationProvider;
        private readonly IProxySettingsProvider _proxySettingsProvider;
        private readonly IExceptionLogger _exceptionLogger;
        private readonly IRequestHelper _requestHelper;
        /// <summary>
        /// Cached client shared by all callers and replaced only under the lock.
        /// </summary>
        private IOperationalDradaZo _dradaZo;
        /// <summary>
        /// Hash of the settings the cached client was built with. It is zero before the first
        /// creation, so the null check on the client also triggers that creation.
        /// </summary>
        private volatile int _connectionSettingsHash = 0;

        public LorsaZaOperationalDradaZoCreator(
            IUnityContainer unityContainer,
            IAuthenticationProvider authenticationProvider,
            IProxySettingsProvider proxySettingsProvider,
            IExceptionLogger exceptionLogger,
            IRequestHelper requestHelper)
        {
            _unityContainer = unityContainer;
            _authenticationProvider = authenticationProvider;
            _proxySettingsProvider = proxySettingsProvider;
            _exceptionLogger = exceptionLogger;
            _requestHelper = requestHelper;
        }

        public RequestResult<IOperationalDradaZo> CreateDradaZo()
        {
            // This unauthorized 401 result is returned when there is no authentication information
            // or when any later step throws before the result is reassigned.
            var result = new RequestResult<IOperationalDradaZo>
                             {
                                 Status = RequestResultStatus.Unauthorized,
                                 StatusCode = 401
                             };

            try
            {
                var authenticationResponse = _authenticationProvider.GetAuthenticationInformation();
                if (authenticationResponse != null)
                {
                    result = GetConnectionDradaZo(authenticationResponse.AccessToken, authenticationResponse.HostName, _proxySettingsProvider.GetProxySettings())
                             .ToRequestResult();
                }
            }
            catch (Exception ex)
            {
                _exceptionLogger.Log(ex);
            }

            return result;
        }

        private IOperationalDradaZo GetConnectionDradaZo(string accessToken, string hostName, ProxySettings proxySettings)
        {
            // The hash combines the three hash codes with XOR, and a null token contributes 0. A
            // null host name or proxy settings throws here, and CreateDradaZo logs that exception.
            var connectionSettingsHash = (accessToken?.GetHashCode() ?? 0) ^ hostName.GetHashCode() ^ proxySettings.GetHashCode();
            if (connectionSettingsHash != _connectionSettingsHash || _dradaZo == null)
            {
                lock (_lockerForCreationOfDradaZo)
                {
                    // The check is repeated inside the lock so that concurrent callers who saw
                    // changed settings build only one new client.
                    if (connectionSettingsHash != _connectionSettingsHash || _dradaZo == null)
                    {
                        _dradaZo = CreateOperationalDradaZo(accessToken, hostName, proxySettings);
                        _connectionSettingsHash = connectionSettingsHash;
                    }
                }
            }

            return _dradaZo;
        }

        private IOperationalDradaZo CreateOperationalDradaZo(string accessToken, string hostName, ProxySettings proxySettings)
        {
            var dradaZo = _unityContainer.Resolve<IOperationalDradaZo>();
            var userAgent = _requestHelper.GetUserAgentContent();

            if (string.IsNullOrEmpty(userAgent))
            {
                // This fallback is used when the helper returns null or an empty string.
                userAgent = "ndMail client";
            }

            // The client also receives the process-wide cookie container and the tracing flag from
            // the environment.
            dradaZo.Initialize(accessToken, hostName, proxySettings, EnvironmentHelper.IsRestTracingEnabled, CookieContainer.Current, userAgent);

            return dradaZo;
        }
    }
}
