/*
 * Manages stored credentials per host. An authorization code is exchanged for tokens through a
 * client from the factory, and the resulting user identity and tokens are stored or used to update
 * existing credentials. Credentials are removed either by marking them removed or by deleting the
 * row, and the service also lists the cabinets the remote user can reach. Each database step opens
 * its own short-lived storage context, so entities loaded in one context are attached to a later
 * one before they are changed. After credentials are removed or replaced, the factory's cached
 * clients for that credentials id are cleared.
 */
namespace ZentaNor.LDService.SyncService.Dashboard
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using Common.Annotations;
    using Common.Helpers;
    using Common.Logger;
    using EnsureThat;
    using Infrastructure.Interfaces;
    using Infrastructure.Extensions;
    using Infrastructure.Rest;
    using LDService.Dashboard;
    using LDService.Dashboard.Models;
    using LDService.Dashboard.Services;
    using LDService.Persistence;
    using LDService.Persistence.LdServiceStorageContext;
    using LDService.Persistence.LdServiceStorageContext.Models;
    using Rest;
    using Rest.Client;
    using Rest.Client.DTO;
    using Rest.Contracts.Enums.V2;
    using Properties;

    public class CredentialsService : ICredentialsService
    {
        private readonly IOperationalDradaZosFactory _clientsFactory;
        private readonly IStorageContextFactory _storageContextFactory;
        private readonly IIdentityManager _identityManager;
        private readonly IStorageService _storageService;
        private readonly ILoggerProvider _loggerProvider;

        public CredentialsService(
            [NotNull] IOperationalDradaZosFactory clientsFactory,
            [NotNull] IStorageContextFactory storageContextFactory,
            [NotNull] IStorageService storageService,
            [NotNull] IIdentityManager identityManager,
            [NotNull] ILoggerProvider loggerProvider)
        {
            EnsureArg.IsNotNull(clientsFactory);
            EnsureArg.IsNotNull(storageContextFactory);
            EnsureArg.IsNotNull(storageService);
            EnsureArg.IsNotNull(identityManager);
            EnsureArg.IsNotNull(loggerProvider);

            _clientsFactory = clientsFactory;
            _storageContextFactory = storageContextFactory;
            _storageService = storageService;
            _identityManager = identityManager;
            _loggerProvider = loggerProvider;
        }

        /// <summary>
        /// Each query is materialized with ToList while the context is still open, because the
        /// context is disposed when the using block ends.
        /// </summary>
        public IList<HostModel> GetHosts()
        {
            using (var context = _storageContextFactory.GetStorageContext())
            {
                return context.HostSettings.Select(ModelsExtensions.ToDashboardModel).ToList();
            }
        }

        public IList<CredentialsModel> GetCredentials()
        {
            using (var context = _storageContextFactory.GetStorageContext())
            {
                return context.Credentials.Select(ModelsExtensions.ToDashboardModel).ToList();
            }
        }

        /// <summary>
        /// Adds credentials for a host that has none yet. The host is checked in one context, the
        /// remote token exchange runs with no context open, and the result is saved in a second
        /// context.
        /// </summary>
        public CredentialsModel AddCredentials(string name, int hostId, string code)
        {
            HostSettings hostSettings;
            using (var context = _storageContextFactory.GetStorageContext())
            {
                hostSettings = context.HostSettings.Find(hostId);
                if (hostSettings == null)
                {
                    throw new ArgumentException(string.Format(Resource.ExceptionHostSettingsNotFound, hostId));
                }

                // Only one credentials record may exist per host, so this fails before any remote
                // call is made.
                ThrowExceptionIfHostAlreadyInUse(context, hostId);
            }

            var credential = GetNdCredentialForAuthCode(hostSettings, code);
            credential.Name = name;
            using (var context = _storageContextFactory.GetStorageContext())
            {
                // hostSettings was loaded by the first context, which is now disposed. Attaching
                // it here makes the context track the credential added to its Credentials
                // collection as a new row for this host.
                context.HostSettings.Attach(hostSettings);
                hostSettings.Credentials.Add(credential);
                // Checked again because the remote exchange happens between the two contexts, and
                // another caller may have saved credentials for the host in the meantime. The
                // query goes to the database, so the unsaved credential just added is not counted.
                ThrowExceptionIfHostAlreadyInUse(context, hostId);
                context.SaveChanges();
            }

            _loggerProvider.SyncService.Info(
                Resource.CredentialsAddedForHostId, credential.UserDisplayName, hostSettings.Name);
            return credential.ToDashboardModel();
        }

        /// <summary>
        /// Removes credentials. When cabinets still reference them, the record is kept but marked
        /// removed, with its tokens and user identity cleared, so the cabinet rows remain.
        /// Otherwise the row is deleted.
        /// </summary>
        public CredentialsModel RemoveCredentials(int credentialsId, bool deleteContent)
        {
            string credentialsUserDisplayName;
            List<Cabinet> credentialsCabinets;
            Credentials credentials;

            using (var context = _storageContextFactory.GetStorageContext())
            {
                // Cabinets are included so the soft-delete branch can flag them in the same
                // SaveChanges.
                credentials = context.Credentials
                                     .Include(c => c.Cabinets)
                                     .FirstOrDefault(c => c.Id == credentialsId);
                if (credentials == null)
                {
                    throw new ArgumentException(string.Format(Resource.ExceptionCredentialsNotExist, credentialsId), nameof(credentialsId));
                }

                // The display name and cabinet list are captured before they may be cleared. This
                // lets the log entry, the cabinet removal loop and the returned model still use
                // them after the context is gone.
                credentialsUserDisplayName = credentials.UserDisplayName;
                credentialsCabinets = credentials.Cabinets.ToList();
                if (credentialsCabinets.Any())
                {
                    credentials.IsRemoved = true;
                    credentials.RefreshToken = null;
                    credentials.AccessToken = null;
                    credentials.IsInvalidRefreshToken = false;
                    credentials.UserGuid = null;
                    credentials.UserEmail = null;
                    credentials.UserDisplayName = null;
                    credentials.UserOrganization = null;
                    credentialsCabinets.ForEach(cabinet => cabinet.IsRemoved = true);
                }
                else
                {
                    context.Credentials.Remove(credentials);
                }

                context.SaveChanges();
            }

            _loggerProvider.SyncService.Info(Resource.CredentialsRemoved, credentialsUserDisplayName);
            // Cleared after saving so that cached clients for this id, which hold the old tokens,
            // are not reused.
            _clientsFactory.ClearCachedClients(credentialsId);

            // With deleteContent set, each cabinet that belonged to the credentials is also
            // removed through the storage service. With no cabinets the loop does nothing.
            if (deleteContent)
            {
                foreach (var credentialsCabinet in credentialsCabinets)
                {
                    _storageService.RemoveCabinet(credentialsCabinet.Id, deleteContent: true);
                }
            }

            // Puts the captured name back on the detached entity, because the soft-delete branch
            // set it to null. The returned model then still shows whose credentials were removed.
            credentials.UserDisplayName = credentialsUserDisplayName;
            return credentials.ToDashboardModel();
        }

        /// <summary>
        /// Replaces the user identity and tokens of existing credentials with those obtained from a
        /// new authorization code on the same host, and undoes a soft delete.
        /// </summary>
        public CredentialsModel ChangeCredentials(int id, string code)
        {
            var existingCredentials = _identityManager.GetCredentialsById(id);
            if (existingCredentials == null)
            {
                throw new ArgumentException(string.Format(Resource.ExceptionCredentialsNotExist, id), nameof(id));
            }

            // The code is exchanged against the existing credentials' host settings. The returned
            // Credentials object only supplies values and is not saved itself.
            var newCredentials = GetNdCredentialForAuthCode(
                existingCredentials.HostSettings, code);

            using (var context = _storageContextFactory.GetStorageContext())
            {
                // The credentials came from the identity manager, outside this context. Attaching
                // them before assigning lets the context detect the assignments as changes when
                // SaveChanges runs.
                context.Credentials.Attach(existingCredentials);
                existingCredentials.UserGuid = newCredentials.UserGuid;
                existingCredentials.UserDisplayName = newCredentials.UserDisplayName;
                existingCredentials.UserEmail = newCredentials.UserEmail;
                existingCredentials.UserOrganization = newCredentials.UserOrganization;
                existingCredentials.UserSortLookupBy = newCredentials.UserSortLookupBy;
                existingCredentials.RefreshToken = newCredentials.RefreshToken;
                existingCredentials.AccessToken = newCredentials.AccessToken;
                existingCredentials.TokenType = newCredentials.TokenType;

                // Together with the IsRemoved reset below, this reverses the soft delete done by
                // RemoveCredentials for the credentials and their cabinets.
                RestoreCabinetSynchronization(context, id);

                existingCredentials.IsRemoved = false;
                // Cleared because the tokens were just replaced by a fresh exchange.
                existingCredentials.IsInvalidRefreshToken = false;

                context.SaveChanges();
            }

            _loggerProvider.SyncService.Info(
                Resource.CredentialsUpdated,
                newCredentials.UserDisplayName);
            _clientsFactory.ClearCachedClients(id);
            return existingCredentials.ToDashboardModel();
        }

        public IList<string> GetCredentialCabinetIds(int credentialId)
        {
            using (var context = _storageContextFactory.GetStorageContext())
            {
                return context.Cabinets
                              .Where(cab => cab.CredentialsId == credentialId)
                              .Select(cabinet => cabinet.Id)
                              .ToList();
            }
        }

        /// <summary>
        /// Lists the cabinets the remote user can see for the given credentials. Unknown
        /// credentials give an empty list rather than an error.
        /// </summary>
        public IList<CabinetModel> GetNdCredentialCabinets(int credentialId)
        {
            var credential = _identityManager.GetCredentialsById(credentialId);
            if (credential == null)
            {
                return new List<CabinetModel>();
            }

            var client = _clientsFactory.GetOperationalDradaZoForCredentials(credentialId);

            // When the admin-rights setting is on, only cabinets where the user has FullAdmin are
            // listed. If the membership call throws or yields null, the method falls through to
            // the plain cabinet list below.
            if (EnvironmentHelper.EnableCheckCabinetAdminRights)
            {
                _loggerProvider.SyncService.Trace("Cabinet administrator rights check is enabled. Calling request to get cabinets where user has administrator rights.");
                NdUserMembership ndUserMembership = null;
                try
                {
                    ndUserMembership = client.GetUserMembership().ToResultOrException();
                }
                catch (Exception ex)
                {
                    _loggerProvider.SyncService.Trace(ex, Resource.CannotGetRestCallToCheckCabinetAdminRights);
                }

                if (ndUserMembership != null)
                {
                    var resultModels = new List<CabinetModel>();
                    foreach (var repository in ndUserMembership.Repositories)
                    {
                        // Example: a repository with three cabinets, two of them flagged
                        // FullAdmin, contributes two models, each carrying that repository's Guid
                        // as RepositoryId.
                        resultModels.AddRange(repository.Cabinets
                                                        .Where(c => c.AdminType.HasFlag(CabinetAdminType.FullAdmin))
                                                        .Select(cabinetInfo => new CabinetModel
                                                        {
                                                            Id = cabinetInfo.Guid,
                                                            CredentialsId = credentialId,
                                                            Name = cabinetInfo.Name,
                                                            RepositoryId = repository.Guid,
                                                            RepositoryName = cabinetInfo.RepositoryName,
                                                            IsRepositoryEnabled = false,
                                                        }));
                    }

                    // IsRepositoryEnabled starts false in every model and is set here per
                    // repository.
                    UpdateIsRepositoryEnabledProperty(resultModels, client);
                    return resultModels;
                }
                else
                {
                    _loggerProvider.SyncService.Trace("REST returned null for /v2/User/membership call.");
                }
            }

            // Fallback path, which lists all user cabinets with no admin filter. A missing result
            // throws, with the user's display name in the message.
            var cabinetsResult = client.GetUserCabinets();
            if (!cabinetsResult.HasResult)
            {
                throw new Exception(string.Format(
                    Resource.OperationalDradaZoUnableToGetUserCabinetListExceptionMessage,
                    credential.UserDisplayName));
            }

            var cabinetInfos = cabinetsResult.Result;
            var models = new List<CabinetModel>(cabinetInfos.Length);
            models.AddRange(cabinetInfos.Select(cabinetInfo => new CabinetModel
            {
                Id = cabinetInfo.Id,
                CredentialsId = credentialId,
                Name = cabinetInfo.Name,
                RepositoryId = cabinetInfo.RepositoryId,
                RepositoryName = cabinetInfo.RepositoryName,
                IsRepositoryEnabled = false,
            }));

            UpdateIsRepositoryEnabledProperty(models, client);
            return models;
        }

        /// <summary>
        /// Throws when any stored credentials reference the host id, which keeps at most one
        /// credentials record per host for the callers that check.
        /// </summary>
        private static void ThrowExceptionIfHostAlreadyInUse(LdServiceStorageDbContext context, int hostId)
        {
            if (context.Credentials.Any(c => c.HostSettingsId == hostId))
            {
                throw new ArgumentException(string.Format(Resource.ExceptionHostSettingsAlreadyInUse, hostId));
            }
        }

        /// <summary>
        /// Clears IsRemoved on every cabinet of the given credentials. The changes are written by
        /// the caller's SaveChanges.
        /// </summary>
        private static void RestoreCabinetSynchronization(LdServiceStorageDbContext context, int credentialsId)
        {
            foreach (var cabinet in context.Cabinets.Where(c => c.CredentialsId == credentialsId))
            {
                cabinet.IsRemoved = false;
            }
        }

        /// <summary>
        /// Exchanges an authorization code for tokens using a client for the host name. The same
        /// client is then authorized with the new access token so the user info call runs as that
        /// user. Both responses are combined into an unsaved Credentials object, which the caller
        /// names or copies from and links to a host.
        /// </summary>
        private Credentials GetNdCredentialForAuthCode(HostSettings hostSettings, string code)
        {
            var client = _clientsFactory.GetOperationalDradaZo(hostSettings.HostName);
            var refreshTokenResponse = client.ObtainRefreshTokenByCodeAndHostSettings(code, hostSettings);
            client.SetAuthorization(refreshTokenResponse.AccessToken);

            var userInfo = client.GetUserInfo().ToResultOrException();

            return new Credentials
            {
                UserGuid = userInfo.Id,
                UserDisplayName = userInfo.DisplayName,
                UserEmail = userInfo.Email,
                UserOrganization = userInfo.Organization,
                UserSortLookupBy = userInfo.SortLookupBy,
                RefreshToken = refreshTokenResponse.RefreshToken,
                AccessToken = refreshTokenResponse.AccessToken,
                TokenType = refreshTokenResponse.TokenType,
            };
        }

        /// <summary>
        /// Marks cabinets as repository-enabled, asking the client once per repository instead of
        /// once per cabinet; the first cabinet of each group supplies the repository id and name.
        /// Example: five cabinets in two repositories cause two calls, and if only the second
        /// repository is enabled, just its cabinets get true.
        /// </summary>
        private void UpdateIsRepositoryEnabledProperty(
            IList<CabinetModel> cabinetModels,
            IOperationalDradaZoAdapter client)
        {
            foreach (var cabGroup in cabinetModels.GroupBy(c => c.RepositoryId))
            {
                var firstCabinet = cabGroup.First();
                if (!client.IsValsaLiaEnabledForRepository(
                    firstCabinet.RepositoryId,
                    firstCabinet.RepositoryName,
                    _loggerProvider.Dashboard))
                    continue;
                foreach (var cabinet in cabGroup)
                {
                    cabinet.IsRepositoryEnabled = true;
                }
            }
        }
    }
}
