/*
 * Holds the checks shared by the lookup jobs: loading a definition that is valid for lookup
 * synchronization, and opening a new sync session when the current one is closed.
 */
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Persistence.LdServiceStorageContext;
using System;
using NLog;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;

using ResX = ZentaNor.LDService.SyncService.Properties.Resource;
using System.Data.Entity;
using System.Linq;

namespace ZentaNor.LDService.SyncService.Jobs.Lookup {
  internal static class SynchronizeLookupHelper {
    /// <summary>
    /// Returns null, with a warning, in three cases: a blank repositoryId or an attributeId below
    /// 1, no matching definition, or UseLookup being false. SyncSession is included so callers can
    /// test and update it.
    /// </summary>
    [CanBeNull]
    public static ProfileAttributeDefinition GetLookupDefinition(LdServiceStorageDbContext dbContext,
                                                                 string repositoryId, int attributeId,
                                                                 ILogger logger) {
      if (string.IsNullOrWhiteSpace(repositoryId) || attributeId < 1) {
        logger.Warn(ResX.JobProfileAttributeDefinitionWrongArgumentsMessage, attributeId, repositoryId);
        return null;
      }

      var profileAttributeDefinition = dbContext.ProfileAttributeDefinitions.Include(a => a.SyncSession)
                                                .SingleOrDefault(repositoryId, attributeId);

      if (profileAttributeDefinition == null) {
        logger.Warn(ResX.JobProfileAttributeDefinitionNotFoundMessage, attributeId, repositoryId);
        return null;
      }

      if (!profileAttributeDefinition.UseLookup) {
        logger.Warn(ResX.SynchronizeLookupJobAttributeDoesNotUseLookup, attributeId, repositoryId);
        return null;
      }

      return profileAttributeDefinition;
    }

    /// <summary>
    /// Does nothing while a session is open, so a resumed chain keeps its key and its progress. A
    /// finished session is handed to SetDeletedState and replaced by a new one with the given key
    /// and the current UTC start time; the caller saves.
    /// </summary>
    public static void CreateSyncSessionIfNeeded(LdServiceStorageDbContext dbContext,
                                                 ProfileAttributeDefinition attributeDefinition,
                                                 Guid sessionKey) {
      if (!IsSyncSessionClosed(attributeDefinition)) return;

      if (attributeDefinition.SyncSession != null) {
        dbContext.SetDeletedState(attributeDefinition.SyncSession);
      }

      attributeDefinition.SyncSession = new LookupSyncSession {
                                                                 Key = sessionKey,
                                                                 StartedUtc = DateTime.UtcNow
                                                               };
    }

    /// <summary>
    /// Closed means there is no session yet, or the session has a finish time.
    /// </summary>
    public static bool IsSyncSessionClosed(ProfileAttributeDefinition attributeDefinition) =>
      attributeDefinition.SyncSession == null || attributeDefinition.SyncSession.FinishedUtc != null;
  }
}
