/*
 * A Hangfire job on the synchronization queue that reads a repository's users through an API
 * client and mirrors them in the database. Each returned user is added or updated, missing
 * memberships are added, and memberships of users the API no longer returns are removed, all in
 * one save. Users themselves are never deleted here. The concurrency attribute takes a resource
 * key built from the job's arguments, so runs that share that key do not run at the same time.
 */
using System;
using System.Data.Entity;
using System.Linq;
using EnsureThat;
using Hangfire;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.SyncService.Infrastructure.Extensions;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.JobFilters;
using ZentaNor.LDService.SyncService.Properties;

namespace ZentaNor.LDService.SyncService.Jobs
{
    /// <summary>
    /// Copies the users of a repository: each user, and the user's membership of the repository.
    /// </summary>
    [DisableConcurrentResourceExecution("RepoUsers:{0}")]
    internal sealed class SynchronizeRepositoryUsersJob : BaseServiceJob
    {
        private readonly IOperationalDradaZosFactory clientsFactory;

        public SynchronizeRepositoryUsersJob(
            [NotNull] IStorageContextFactory contextFactory,
            [NotNull] IBackgroundJobClient backgroundJobClient,
            [NotNull] IOperationalDradaZosFactory clientsFactory,
            [NotNull] ILoggerProvider loggerProvider)
            : base(contextFactory, backgroundJobClient, loggerProvider)
        {
            this.clientsFactory = EnsureArg.IsNotNull(clientsFactory);
        }

        [Queue("synchronization")]
        [DisplayNameResource(nameof(Resource.SynchronizeRepositoryUsersJobDisplayName))]
        public void Execute([NotNullOrWhiteSpace] string repositoryId, IJobCancellationToken cancellationToken)
        {
            EnsureArg.IsNotNullOrWhiteSpace(repositoryId, nameof(repositoryId));
            var displayName = string.Format(Resource.SynchronizeRepositoryUsersJobDisplayName, repositoryId);
            Logger.Debug(Resource.JobStartedLogMessage, displayName);

            // When no client can be had for the repository, the job ends here without touching the
            // database.
            var client = GetOperationalDradaZoForRepository(repositoryId, clientsFactory, cancellationToken);
            if (client == null)
            {
                return;
            }

            cancellationToken.ThrowIfCancellationRequested();
            // A failed call goes through ToResultOrExceptionWithLog. If the result is null it
            // becomes an empty array, and an empty list then removes every membership of the
            // repository further down.
            var ndUsers = client.GetRepositoryUsers(repositoryId).ToResultOrExceptionWithLog(Logger) ?? new Rest.Client.DTO.NdRepositoryUserInfo[0];

            using (var dbContext = StorageContextFactory.GetStorageContext())
            {
                // The id list serves both the user query (translated to an IN list) and the
                // removal of memberships whose user is gone.
                var userIds = ndUsers.Select(u => u.Id).ToList();
                var users = dbContext.Users.Where(u => userIds.Contains(u.Id)).ToDictionary(u => u.Id);
                // Every membership of the repository is loaded once, so that missing ones can be
                // added and stale ones removed without more queries.
                var members = dbContext.RepositoryUsers.Where(ru => ru.RepositoryId == repositoryId).ToList();

                foreach (var ndUser in ndUsers)
                {
                    if (!users.TryGetValue(ndUser.Id, out var user))
                    {
                        user = new User { Id = ndUser.Id };
                        dbContext.Users.Add(user);
                    }

                    // These fields are overwritten on each run, so the database follows the API
                    // for existing users too.
                    user.Email = ndUser.Email;
                    // A missing display name is stored as an empty string, not null.
                    user.DisplayName = ndUser.DisplayName ?? string.Empty;
                    // DateTime.MinValue from the API is stored as null in both date fields, so it
                    // never appears as year 1.
                    user.LastLoginUtc = ndUser.LastLogin == DateTime.MinValue ? (DateTime?)null : ndUser.LastLogin;
                    user.RegisteredUtc = ndUser.Registered == DateTime.MinValue ? (DateTime?)null : ndUser.Registered;

                    if (members.All(m => m.UserId != ndUser.Id))
                    {
                        dbContext.RepositoryUsers.Add(new RepositoryUser { RepositoryId = repositoryId, UserId = ndUser.Id });
                    }
                }

                // Users that left the repository stay (groups and documents name them); only their membership goes.
                dbContext.RepositoryUsers.RemoveRange(members.Where(m => !userIds.Contains(m.UserId)));
                // One SaveChanges writes new and updated users, new memberships and removals
                // together.
                dbContext.SaveChanges();
            }

            Logger.Debug(Resource.JobFinishedLogMessage, displayName);
        }
    }
}
