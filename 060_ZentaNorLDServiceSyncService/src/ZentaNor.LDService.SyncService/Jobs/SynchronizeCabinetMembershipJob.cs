/*
 * Refreshes a cabinet's stored access list from the remote service. Execute loads the cabinet and
 * stops if the base checks reject it or report it as detached. Otherwise it fetches the membership
 * through a client chosen for that cabinet and hands the result to StoreCabinetAcl. That method
 * reconciles the stored entries in one SaveChanges: entries for principals no longer listed are
 * deleted, listed ones are updated, and new ones are added, with repository groups created as
 * needed.
 */
using System.Collections.Generic;
using System.Linq;
using Hangfire;
using Hangfire.Server;
using ZentaNor.Rest.Client.DTO;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Exceptions;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Persistence.LdServiceStorageContext;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.SyncService.Infrastructure.Extensions;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.JobFilters;
using NLog;

namespace ZentaNor.LDService.SyncService.Jobs
{
    [DisableConcurrentResourceExecution("CabinetAcl:{0}")]
    internal sealed class SynchronizeCabinetMembershipJob : BaseServiceJob
    {
        private readonly IOperationalDradaZosFactory clientsFactory;

        public SynchronizeCabinetMembershipJob([NotNull] IStorageContextFactory contextFactory, [NotNull] IBackgroundJobClient backgroundJobClient,
            [NotNull] IOperationalDradaZosFactory clientsFactory, [NotNull] ILoggerProvider loggerProvider)
            : base(contextFactory, backgroundJobClient, loggerProvider)
        {
            EnsureThat.EnsureArg.IsNotNull(clientsFactory);

            this.clientsFactory = clientsFactory;
        }
        
        [Queue("synchronization")]
        [DisplayNameResource("SynchronizeCabinetMembershipJobDisplayName")]
        public void Execute([NotNullOrWhiteSpace] string cabinetId, IJobCancellationToken cancellationToken)
        {
            EnsureThat.EnsureArg.IsNotNullOrWhiteSpace(cabinetId);

            var jobTitle = string.Format(Properties.Resource.SynchronizeCabinetMembershipJobDisplayName, cabinetId);
            Logger.Log(cabinetId, LogLevel.Debug, string.Format(Properties.Resource.JobStartedLogMessage, jobTitle));

            Cabinet cabinet;
            using (var context = StorageContextFactory.GetStorageContext())
            {
                cabinet = context.Cabinets.Find(cabinetId);
            }

            try
            {
                // The base check may decline the cabinet or throw DetachedCabinetException. Either
                // way the job ends without an error.
                if(! CanPerformSyncActionsWith(cabinet, cabinetId))
                {
                    return;
                }
            }
            catch (DetachedCabinetException)
            {
                return;
            }

            // Cancellation is checked between steps, so a shutdown stops the job before the next
            // remote call or database write.
            cancellationToken.ThrowIfCancellationRequested();
            var clientAdapter = clientsFactory.GetOperationalDradaZoForCabinet(cabinet);
            cancellationToken.ThrowIfCancellationRequested();
            // The shutdown token is passed to the remote call so that call can also be cut short.
            var cabinetAcl = clientAdapter.GetCabinetMembership(cabinet.Id, cancellationToken.ShutdownToken).ToResultOrExceptionWithLog(Logger, cabinetId);
            cancellationToken.ThrowIfCancellationRequested();
            StoreCabinetAcl(cabinet, cabinetAcl);

            Logger.Log(cabinetId, LogLevel.Debug, string.Format(Properties.Resource.JobFinishedLogMessage, jobTitle));
        }

        private void StoreCabinetAcl(Cabinet cabinet, NdDocumentPermission[] cabinetAcl)
        {
            // A null result is treated as an empty list, which deletes every stored entry for the
            // cabinet.
            if (cabinetAcl == null)
            {
                cabinetAcl = new NdDocumentPermission[0];
            }

            using (var ldContext = StorageContextFactory.GetStorageContext())
            {
                // The cabinet was loaded in a disposed context, so it is attached here before its
                // Acl and Repository navigations are used.
                ldContext.Cabinets.Attach(cabinet);

                // Example: with stored principals A and B and fetched B and C, A is deleted, B is
                // updated and C is added.
                var toRemove = from dbAcl in cabinet.Acl
                    where cabinetAcl.All(acl => dbAcl.Principal != acl.User)
                    select dbAcl;

                // ToList materializes the query before entries are marked deleted, so the source
                // is not enumerated while it changes.
                toRemove.ToList().ForEach(ldContext.SetDeletedState);

                var toAdd = new List<CabinetAcl>();
                foreach (var permission in cabinetAcl)
                {
                    var repositoryAcl = cabinet.Acl.FirstOrDefault(acl => acl.Principal == permission.User);

                    if (repositoryAcl == null)
                    {
                        // A new entry needs a repository group whose id is the principal. An
                        // existing group is reused; otherwise one is created and added to the
                        // repository's groups straight away, so later permissions find it.
                        var @group = cabinet.Repository.Groups.FirstOrDefault(group => group.Id == permission.User);
                        if (@group == null)
                        {
                            @group = new RepositoryGroup { Id = permission.User, Name = permission.Name };
                            cabinet.Repository.Groups.Add(@group);
                        }

                        repositoryAcl = new CabinetAcl
                        {
                            RepositoryGroup = @group
                        };
                        // New entries are gathered and only added after the loop, so the lookup
                        // above searches only the entries that existed before.
                        toAdd.Add(repositoryAcl);
                    }

                    repositoryAcl.Principal = permission.User;
                    repositoryAcl.Name = permission.Name;
                    repositoryAcl.View = permission.View;
                    repositoryAcl.Edit = permission.Edit;
                    repositoryAcl.Share = permission.Share;
                    repositoryAcl.Administer = permission.Administer;
                    repositoryAcl.NoAccess = permission.None;
                    // Every listed entry, new or existing, gets its rights and timestamp
                    // overwritten.
                    repositoryAcl.UpdatedUtc = System.DateTime.UtcNow;
                }

                toAdd.ForEach(cabinet.Acl.Add);

                // One SaveChanges commits the deletions, updates, new groups and new entries
                // together.
                ldContext.SaveChanges();
            }
        }
    }
}
