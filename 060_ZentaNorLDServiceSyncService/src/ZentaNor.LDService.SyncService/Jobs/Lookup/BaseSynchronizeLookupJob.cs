/*
 * Provides the shared steps of the lookup synchronization jobs. The first step loads and checks
 * the attribute definition and opens a sync session. The last step either finishes the session or
 * schedules the next batch. In between, UpdateLookup upserts one lookup item together with its
 * access rows. A subclass calls TryGetAttributeDefinitionAndOperationalClient first, upserts a
 * page through UpdateLookup, then calls CloseSessionOrEnqueueSynchronizeLookupJob on the same
 * context. Each upserted row is stamped with the current session key, and CleanupLookupJob uses
 * that key later.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using EnsureThat;
using Hangfire;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.Persistence.LdServiceStorageContext;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.SyncService.Infrastructure.Extensions;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.Rest.Client.DTO;

using ResX = ZentaNor.LDService.SyncService.Properties.Resource;

namespace ZentaNor.LDService.SyncService.Jobs.Lookup {
  internal abstract class BaseSynchronizeLookupJob : BaseServiceJob {
    private readonly IServiceSettingsManager serviceSettingsManager;
    private readonly IOperationalDradaZosFactory clientsFactory;


    [Queue(@"synchronization")]
    public abstract void Execute(string repositoryId, int attributeId, int count, IJobCancellationToken cancellationToken);


    protected BaseSynchronizeLookupJob([NotNull] IStorageContextFactory contextFactory,
      [NotNull] IBackgroundJobClient backgroundJobClient,
      [NotNull] IServiceSettingsManager serviceSettingsManager,
      [NotNull] IOperationalDradaZosFactory clientsFactory,
      [NotNull] ILoggerProvider loggerProvider) : base(contextFactory,
                backgroundJobClient, loggerProvider) {
      EnsureArg.IsNotNull(serviceSettingsManager);
      EnsureArg.IsNotNull(clientsFactory);

      this.serviceSettingsManager = serviceSettingsManager;
      this.clientsFactory = clientsFactory;
    }


    /// <summary>
    /// Returns false when synchronization is paused, the definition is invalid, its Linked state
    /// does not match isLinked, or no client is obtained; attributeDefinition may still be set in
    /// that case. On success the definition has an open SyncSession: an open one is kept so a chain
    /// of batch jobs resumes, otherwise a new one is created and saved.
    /// </summary>
    protected bool TryGetAttributeDefinitionAndOperationalClient(string repositoryId, int attributeId, bool isLinked,
                                                                 IJobCancellationToken cancellationToken,
                                                                 out ProfileAttributeDefinition attributeDefinition,
                                                                 out IOperationalDradaZoAdapter operationalClient) {
      attributeDefinition = null;
      operationalClient = null;

      if (serviceSettingsManager.IsSynchronizationPaused(Logger)) return false;

      using (var context = StorageContextFactory.GetStorageContext()) {
        attributeDefinition = SynchronizeLookupHelper.GetLookupDefinition(context, repositoryId, attributeId, Logger);
      }

      if (attributeDefinition == null) return false;

      // Taken together, both checks require Linked to be null exactly when isLinked is false.
      if (!isLinked) {
        if (attributeDefinition.Linked != null) {
          Logger.Warn(ResX.SynchronizeLookupJobAttributeExpectedNotLinkedLookup, attributeId, repositoryId);
          return false;
        }
      }

      if (isLinked) {
        if (attributeDefinition.Linked == null) {
          Logger.Warn(ResX.SynchronizeLookupJobAttributeExpectedLinkedLookup, attributeId, repositoryId);
          return false;
        }
      }

      operationalClient = GetOperationalDradaZoForRepository(repositoryId, clientsFactory, cancellationToken);

      if (operationalClient == null) return false;

      // The definition came from a context that is already disposed, so it is attached to a fresh
      // one before the new session is added and saved.
      if (SynchronizeLookupHelper.IsSyncSessionClosed(attributeDefinition)) {
        using (var context = StorageContextFactory.GetStorageContext()) {
          context.ProfileAttributeDefinitions.Attach(attributeDefinition);
          SynchronizeLookupHelper.CreateSyncSessionIfNeeded(context, attributeDefinition, Guid.NewGuid());
          context.SaveChanges();
        }
      }

      return true;
    }


    /// <summary>
    /// With isSynchronizationFinished, FinishedUtc is saved before CleanupLookupJob is enqueued,
    /// because cleanup returns without deleting while it finds no finish time. Otherwise job type T
    /// is enqueued again with the same batch size, and the already advanced session state decides
    /// where it continues. JobCancellationToken.Null is a placeholder that Hangfire replaces at run
    /// time.
    /// </summary>
    protected void CloseSessionOrEnqueueSynchronizeLookupJob<T>(DbContext dbContext, bool isSynchronizationFinished,
                                                                int jobBatchSize, ProfileAttributeDefinition attributeDefinition)
      where T : BaseSynchronizeLookupJob {
      if (isSynchronizationFinished) {
        attributeDefinition.SyncSession.FinishedUtc = DateTime.UtcNow;

        dbContext.SaveChanges();
        EnqueueJob<CleanupLookupJob>(
          job => job.Execute(attributeDefinition.RepositoryId, attributeDefinition.AttributeId, JobCancellationToken.Null));
      } else {
        EnqueueJob<T>(job => job.Execute(attributeDefinition.RepositoryId,
                                         attributeDefinition.AttributeId, jobBatchSize, JobCancellationToken.Null));
      }
    }


    /// <summary>
    /// Matches by Key, ParentKey and definition Id; SingleOrDefault throws if more than one row
    /// matches. Access is included so the existing permission rows are loaded and can be replaced.
    /// Changes are only tracked, and the caller saves.
    /// </summary>
    public static void UpdateLookup(LdServiceStorageDbContext dbContext, ProfileAttributeDefinition attributeDefinition,
                                    NdLookupItem lookup) {
      var lookupToUpdate = dbContext.Lookups.Include(l => l.Access)
                                    .SingleOrDefault(l => l.Key == lookup.Key && l.ParentKey == lookup.Parent &&
                                                          l.ProfileAttributeDefinitionId == attributeDefinition.Id);

      if (lookupToUpdate == null) {
        lookupToUpdate = new global::ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Lookup {
                                      ProfileAttributeDefinitionId = attributeDefinition.Id,
                                      Key = lookup.Key,
                                      Access = new List<LookupAccess>()
                                    };
        dbContext.Lookups.Add(lookupToUpdate);
      }

      lookupToUpdate.ParentKey = lookup.Parent;
      lookupToUpdate.Description = lookup.Description;
      lookupToUpdate.Defaulting = lookup.Defaulting;
      lookupToUpdate.Hold = lookup.Hold;
      lookupToUpdate.LinkedUser = string.IsNullOrEmpty(lookup.User) ? null : lookup.User;
      lookupToUpdate.ClosedUtc = lookup.Closed;

      // Delete old lookup access records
      UpdateLookupAccess(dbContext, lookupToUpdate, lookup.Access);

      // The session key marks the row as seen in this run; CleanupLookupJob deletes the
      // attribute's rows whose key differs.
      lookupToUpdate.SyncSessionKey = attributeDefinition.SyncSession.Key;
      lookupToUpdate.UpdatedUtc = DateTime.UtcNow;
    }


    /// <summary>
    /// Replaces permissions rather than merging them. The two flags are copied, or set to null when
    /// access is null, every existing row goes to SetDeletedState, and new rows are built from
    /// access.Permissions. With null access or null Permissions, no new rows are added.
    /// </summary>
    private static void UpdateLookupAccess(LdServiceStorageDbContext dbContext, global::ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Lookup dbLookup, NdLookupAccess access) {
      dbLookup.AccessFilteredPermissions = access?.FilteredPermissions;
      dbLookup.AccessForcePermissions = access?.ForcePermissions;

      // ToList takes a snapshot, so Access is not enumerated while entity states change.
      dbLookup.Access.ToList().ForEach(dbContext.SetDeletedState);

      if (access?.Permissions == null) return;

      foreach (var permission in access.Permissions) {
        var dbPermission = new LookupAccess {
                                              Principal = permission.Principal,
                                              CabinetDefault = permission.CabinetDefault,
                                              View = permission.View,
                                              Edit = permission.Edit,
                                              Share = permission.Share,
                                              Administer = permission.Administer,
                                              NoAccess = permission.NoAccess
                                            };

        dbLookup.Access.Add(dbPermission);
      }
    }
  }
}
