/*
 * Turns token and repository-info replies from an IOperationalDradaZoAdapter into either results
 * or AuthenticationExceptions. ObtainRefreshTokenByCredential first runs
 * ThrowIfRefreshTokenNotValid on the stored credential flags, then asks the adapter for tokens by
 * refresh token. On failure it wraps the reply's status in an NdException, which it passes on as
 * the inner exception. Only a reply of 400 with Unauthorized status also flags the credential's
 * refresh token as invalid, pauses its cabinets and clears the cached clients for that credential
 * id. The repository check logs any failure and returns false instead of throwing.
 */
using System;
using System.Net;

using EnsureThat;

using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Exceptions;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.Properties;
using ZentaNor.Rest.Client;
using ZentaNor.Rest.Client.DTO;
using ZentaNor.Rest.Client.Exceptions;

using NLog;

using RestHelper = ZentaNor.LDService.SyncService.Infrastructure.RestHelper;

namespace ZentaNor.LDService.SyncService.Infrastructure.Extensions
{
    public static class OperationalDradaZoAdapterExtensions
    {
        public static void ThrowIfRefreshTokenNotValid([NotNull] this Credentials credential)
        {
            Ensure.Any.IsNotNull(credential, nameof(credential));
            
            // Removal is checked before the invalid-token flag, so a credential with both flags
            // set gets the removal message.
            if (credential.IsRemoved)
            {
                throw new AuthenticationException(
                    string.Format(Resource.CredentialRemovedAuthenticationExceptionMessage, credential.HostSettings.HostName));
            }

            if (credential.IsInvalidRefreshToken)
            {
                throw new AuthenticationException(
                        string.Format(Resource.CredentialRefreshTokenInvalidAuthenticationExceptionMessage,
                                      credential.HostSettings.HostName));
            }
        }

        public static NdRefreshTokenResponse ObtainRefreshTokenByCredential([NotNull] this IOperationalDradaZoAdapter dradaZo,
                                                                             [NotNull] Credentials credential,
                                                                             [NotNull] IIdentityManager identityManager,
                                                                             [NotNull] IOperationalDradaZosFactory clientsFactory)
        {
            Ensure.Any.IsNotNull(dradaZo, nameof(dradaZo));
            Ensure.Any.IsNotNull(credential, nameof(credential));
            Ensure.Any.IsNotNull(identityManager, nameof(identityManager));
            Ensure.Any.IsNotNull(clientsFactory, nameof(clientsFactory));

            // Rejects a credential already flagged as removed or invalid before any request goes
            // to the host.
            ThrowIfRefreshTokenNotValid(credential);

            var obtainedTokens = dradaZo.ObtainTokensByRefreshToken(credential.RefreshToken,
                                                                     credential.HostSettings.ClientId,
                                                                     credential.HostSettings.ClientSecret);
            // HasResult alone decides success; the HTTP code and status are read only when it is
            // false.
            if (obtainedTokens.HasResult)
            {
                return obtainedTokens.Result;
            }

            // Built once so that both failure branches carry the status message, host and HTTP
            // status as the inner exception; the integer code is cast directly, so for example 400
            // becomes HttpStatusCode.BadRequest.
            var exception = new NdException(obtainedTokens.StatusMessage,
                                            dradaZo.Host,
                                            (HttpStatusCode)obtainedTokens.HttpStatusCode);

            // Both conditions must hold: a 400 with another status, or Unauthorized with another
            // code, falls through to the generic authentication error and leaves the credential
            // and cached clients untouched.
            if (obtainedTokens.HttpStatusCode == 400 &&
                obtainedTokens.Status == OperationStatus.Unauthorized)
            {
                var authenticationErrorMessage =
                        string.Format(Resource.CredentialRefreshTokenInvalidAuthenticationExceptionMessage,
                                      credential.HostSettings.HostName);
                // The credential state change, the warning and the cache clearing all happen
                // before the throw, so they take effect even though the caller sees an exception.
                identityManager.SetInvalidRefreshTokenAndPauseCabinets(credential.Id);

                LoggerProvider.Default.SyncService.Warn(exception, authenticationErrorMessage);

                // Cached clients for this credential id are dropped after the host has rejected
                // its refresh token.
                clientsFactory.ClearCachedClients(credential.Id);

                throw new AuthenticationException(authenticationErrorMessage, exception);
            }

            throw new AuthenticationException(
                string.Format(Resource.OperationalDradaZoAuthenticationExceptionMessage,
                              credential.HostSettings.HostName), exception);
        }

        public static NdRefreshTokenResponse ObtainRefreshTokenByCodeAndHostSettings([NotNull] this IOperationalDradaZoAdapter dradaZo,
                                                                                     [NotNullOrWhiteSpace] string code,
                                                                                     [NotNull] HostSettings hostSettings)
        {
            Ensure.Any.IsNotNull(dradaZo, nameof(dradaZo));
            Ensure.String.IsNotNullOrWhiteSpace(code, nameof(code));
            Ensure.Any.IsNotNull(hostSettings, nameof(hostSettings));

            // Exchanges an authorization code for tokens; unlike the refresh path, a failure here
            // changes no stored state and always raises the generic authentication error.
            var obtainedTokens = dradaZo.ObtainTokensByCode(code,
                                                             hostSettings.RedirectUrl,
                                                             hostSettings.ClientId,
                                                             hostSettings.ClientSecret);
            if (obtainedTokens.HasResult)
            {
                return obtainedTokens.Result;
            }

            var exception = new NdException(obtainedTokens.StatusMessage,
                                            dradaZo.Host,
                                            (HttpStatusCode)obtainedTokens.HttpStatusCode);
            
            throw new AuthenticationException(
                    string.Format(Resource.OperationalDradaZoAuthenticationExceptionMessage, hostSettings.HostName),
                    exception);
        }

        public static bool IsValsaLiaEnabledForRepository([NotNull] this IOperationalDradaZoAdapter dradaZo,
                                                          [NotNullOrWhiteSpace] string repositoryId,
                                                          [NotNullOrWhiteSpace] string repositoryName,
                                                          [NotNull] ILogger logger)
        {
            Ensure.Any.IsNotNull(dradaZo, nameof(dradaZo));
            Ensure.String.IsNotNullOrWhiteSpace(repositoryId, nameof(repositoryId));
            Ensure.String.IsNotNullOrWhiteSpace(repositoryName, nameof(repositoryName));
            Ensure.Any.IsNotNull(logger, nameof(logger));

            NdRepositoryInfo ndRepositoryInfo;
            try
            {
                // Any exception thrown while fetching or unwrapping the repository info is caught
                // below, logged with the repository name and id, and turned into false, so callers
                // treat an unreachable repository as not enabled.
                ndRepositoryInfo = dradaZo.GetRepositoryInfo(repositoryId).ToResultOrException();
            }
            catch (Exception ex)
            {
                logger.Error(ex, Resource.FailedToCheckIfRepositoryIsEnabledForSynchronization, repositoryName, repositoryId);
                return false;
            }

            // The enabled decision itself is made by RestHelper from the fetched repository info.
            return RestHelper.IsValsaLiaEnabledForRepository(ndRepositoryInfo);
        }
    }
}
