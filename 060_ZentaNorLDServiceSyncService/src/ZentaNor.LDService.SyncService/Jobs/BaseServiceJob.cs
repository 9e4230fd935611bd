/*
 * Shared base for background sync jobs. It keeps the storage context factory, the Hangfire client
 * and the job logger given at construction, and offers helpers for derived jobs to call. The
 * enqueue and continuation helpers place jobs and log whether an id came back. The cabinet checks
 * decide whether sync may run: they return false for missing, deleting, paused or disabled cases
 * and throw for removed cabinets. Other helpers open short-lived storage contexts to resolve a
 * repository's adapter or a cabinet's filter, and delete or move files through the file system
 * passed in.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using EnsureThat;
using Hangfire;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Exceptions;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Common.Models;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.Persistence.LdServiceStorageContext;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.SyncService.Infrastructure.Extensions;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.Properties;
using NLog;

namespace ZentaNor.LDService.SyncService.Jobs
{
  public abstract class BaseServiceJob
  {
    /// <summary>
    /// Kept as an expression so it can be used in queries against the store, and compiled below
    /// into a delegate for in-memory filtering such as the repository lookup. A cabinet is active
    /// only when it is neither removed nor being deleted.
    /// </summary>
    protected static readonly Expression<Func<Cabinet, bool>> IsActiveCabinetExpression = cabinet => !cabinet.IsRemoved && !cabinet.IsDeleting;
    protected static readonly Func<Cabinet, bool> IsActiveCabinet = IsActiveCabinetExpression.Compile();

    protected BaseServiceJob(
      [NotNull] IStorageContextFactory contextFactory,
      [NotNull] IBackgroundJobClient backgroundJobClient,
      [NotNull] ILoggerProvider loggerProvider)
    {
      Ensure.Any.IsNotNull(contextFactory, nameof(contextFactory));
      Ensure.Any.IsNotNull(backgroundJobClient, nameof(backgroundJobClient));
      Ensure.Any.IsNotNull(loggerProvider, nameof(loggerProvider));

      StorageContextFactory = contextFactory;
      BackgroundJobClient = backgroundJobClient;
      // Only the provider's Jobs logger is kept, so every derived job writes to that one logger.
      Logger = loggerProvider.Jobs;
    }

    protected IStorageContextFactory StorageContextFactory { get; }
    protected IBackgroundJobClient BackgroundJobClient { get; }
    protected NLog.ILogger Logger { get; }

    /// <summary>
    /// Uses the job type's name as the label in the placement log messages.
    /// </summary>
    protected string EnqueueJob<T>(Expression<Action<T>> action) where T : BaseServiceJob => EnqueueJob<T>(typeof(T).Name, action);

    protected string EnqueueJob<T>(string jobName, Expression<Action<T>> action) where T : BaseServiceJob
    {
      string jobId = BackgroundJobClient.Enqueue(action);
      // A null or empty id counts as not placed and is logged as a warning. The id is returned
      // unchanged either way, so callers must check it themselves.
      if (!string.IsNullOrEmpty(jobId)) Logger.Debug(Resource.JobWithIdHasBeenPlaced, jobName, jobId);
      else Logger.Warn(Resource.JobHasNotBeenPlaced, jobName);
      return jobId;
    }

    protected string ContinueWith<T>([NotNullOrWhiteSpace] string parentId,
      [NotNullOrWhiteSpace] string jobName,
      [NotNull] Expression<Action<T>> action,
      JobContinuationOptions options = JobContinuationOptions.OnlyOnSucceededState)
      where T : BaseServiceJob
    {
      Ensure.String.IsNotNullOrWhiteSpace(parentId, nameof(parentId));
      Ensure.String.IsNotNullOrWhiteSpace(jobName, nameof(jobName));
      Ensure.Any.IsNotNull(action, nameof(action));

      // With the default option, the continuation runs only after the parent job reaches the
      // succeeded state.
      string jobId = BackgroundJobClient.ContinueWith(parentId, action, options);
      if (!string.IsNullOrEmpty(jobId)) Logger.Debug(Resource.JobWithIdPlacedAfterJob, jobName, jobId, parentId);
      else Logger.Warn(Resource.JobHasNotBeenPlacedParentId, jobName, parentId);
      return jobId;
    }

    protected bool CanPerformSyncActionsWith([CanBeNull] Cabinet cabinet, [NotNullOrWhiteSpace] string cabinetId) => CanPerformSyncActionsWith(cabinet, cabinetId, null);

    /// <summary>
    /// Checks run in order: null returns false, then deleting returns false, then removed throws
    /// DetachedCabinetException. A cabinet that is both deleting and removed therefore returns
    /// false rather than throwing. documentId may be null and is used only for log context.
    /// </summary>
    protected bool CanPerformSyncActionsWith([CanBeNull] Cabinet cabinet, [NotNullOrWhiteSpace] string cabinetId, [CanBeNull] string documentId)
    {
      Ensure.String.IsNotNullOrWhiteSpace(cabinetId, nameof(cabinetId));

      if (cabinet == null)
      {
        Logger.Log(cabinetId, documentId, LogLevel.Warn, string.Format(Resource.JobCabinetNotFoundMessage, cabinetId));
        return false;
      }

      if (cabinet.IsDeleting)
      {
        Logger.Log(cabinetId, documentId, LogLevel.Warn, Resource.JobCabinetIsBeingDeletingMessage);
        return false;
      }

      if (cabinet.IsRemoved)
      {
        Logger.Log(cabinetId, documentId, LogLevel.Warn, Resource.JobCabinetIsRemovedMessage);
        throw new DetachedCabinetException(Resource.JobCabinetIsRemovedMessage);
      }

      return true;
    }

    /// <summary>
    /// Neither argument is checked, and cabinet.Settings and cabinet.Repository must already be
    /// loaded. The service-wide pause is tested first, then the cabinet's own pause, then whether
    /// its repository is enabled.
    /// </summary>
    protected bool CanPerformSync(Cabinet cabinet, IServiceSettingsManager serviceSettingsManager)
    {
      if (serviceSettingsManager.IsSynchronizationPaused(cabinet.Id, Logger)) return false;

      if (cabinet.Settings.IsSynchronizationPaused)
      {
        Logger.Log(cabinet.Id, null, LogLevel.Debug, Resource.JobCabinetIsPausedMessage);
        return false;
      }

      if (!cabinet.Repository.IsEnabled)
      {
        Logger.Log(cabinet.Id, null, LogLevel.Debug, string.Format(Resource.RepositoryIsNotEnabledForSynchronization, cabinet.Repository.Name, cabinet.Repository.Id));
        return false;
      }

      return true;
    }

    [CanBeNull]
    protected IOperationalDradaZoAdapter GetOperationalDradaZoForRepository(
      [NotNullOrWhiteSpace] string repositoryId,
      [NotNull] IOperationalDradaZosFactory clientsFactory,
      [NotNull] IJobCancellationToken cancellationToken)
    {
      Ensure.String.IsNotNullOrWhiteSpace(repositoryId, nameof(repositoryId));
      Ensure.Any.IsNotNull(clientsFactory, nameof(clientsFactory));
      Ensure.Any.IsNotNull(cancellationToken, nameof(cancellationToken));

      Repository repository;
      // The context is disposed right after this query, so Cabinets is included eagerly to stay
      // usable afterwards. SingleOrDefault throws if more than one repository has this id.
      using (LdServiceStorageDbContext dbContext = StorageContextFactory.GetStorageContext()) repository = dbContext.Repositories.Include(r => r.Cabinets).SingleOrDefault(r => r.Id == repositoryId);

      if (repository == null)
      {
        Logger.Warn(Resource.JobRepositoryNotFoundMessage, repositoryId);
        return null;
      }

      if (!repository.IsEnabled)
      {
        Logger.Warn(Resource.RepositoryIsNotEnabledForSynchronization, repository.Name, repository.Id);
        return null;
      }

      // Takes the first active cabinet. With several active cabinets, which one is used depends on
      // the order of the loaded collection.
      Cabinet cabinet = repository.Cabinets.FirstOrDefault(IsActiveCabinet);

      if (cabinet == null)
      {
        Logger.Warn(Resource.JobNoCabinetsForRepositoryFoundMessage, repository.Name, repository.Id);
        return null;
      }

      // Cancellation is checked only after the lookup, just before the adapter is requested.
      cancellationToken.ThrowIfCancellationRequested();

      return clientsFactory.GetOperationalDradaZoForCabinet(cabinet);
    }

    /// <summary>
    /// Returns true only when the delete call completes. A null path returns false without logging.
    /// A missing directory is logged at Debug and any other failure at Warn, and neither exception
    /// propagates.
    /// </summary>
    protected bool DeleteFileSafe([CanBeNull] string path, [NotNull] Document document, [NotNull] IFileSystem fileSystem)
    {
      if (path == null) return false;

      try
      {
        fileSystem.DeleteFile(path);
        return true;
      }
      catch (System.IO.DirectoryNotFoundException ex)
      {
        Logger.Log(document.CabinetId, document.DocumentId, LogLevel.Debug, ex, Resource.CanNotDeleteDocumentBecauseItDoesNotExistOnFileSystem);
      }
      catch (Exception exception)
      {
        Logger.Log(document.CabinetId, document.DocumentId, LogLevel.Warn, exception, string.Format(Resource.FailedToDeleteFile, path));
      }

      return false;
    }

    protected string MoveFileContent(
      string newFileContent,
      string oldFileContent,
      Document document,
      IFileSystem fileSystem,
      Func<int, string> getFileDestination)
    {
      // Tries candidate paths 0, 1, 2 and so on from getFileDestination. It stops at the first one
      // that equals the old path (ignoring case) or does not exist. Example: candidate 0 exists
      // and is not the old path, and candidate 1 is missing, so the file goes to candidate 1.
      int fileNumber = 0;
      string filepath;
      while (true)
      {
        filepath = getFileDestination.Invoke(fileNumber);

        if (string.Equals(filepath, oldFileContent, StringComparison.OrdinalIgnoreCase) || !fileSystem.Exists(filepath)) break;

        fileNumber++;
      }

      // The new file already sits at the chosen path, so nothing is moved or deleted.
      if (string.Equals(newFileContent, filepath, StringComparison.OrdinalIgnoreCase)) return filepath;

      // The old file is removed only when it is set and is not the move's source path. When the
      // old path itself was chosen as the destination, it is deleted here so the move can take its
      // place.
      if (!string.IsNullOrEmpty(oldFileContent) && !string.Equals(oldFileContent, newFileContent, StringComparison.OrdinalIgnoreCase))
        DeleteFileSafe(oldFileContent, document, fileSystem);

      fileSystem.Move(newFileContent, filepath);

      return filepath;
    }

    protected FilterModel GetFilterForCabinet([NotNullOrWhiteSpace] string cabinetId, [NotNull] IServiceSettingsManager serviceSettingsManager)
    {
      Ensure.String.IsNotNullOrWhiteSpace(cabinetId, nameof(cabinetId));
      Ensure.Any.IsNotNull(serviceSettingsManager, nameof(serviceSettingsManager));

      FilterModel cabinetFilter;
      using (LdServiceStorageDbContext dbContext = StorageContextFactory.GetStorageContext())
      {
        Cabinet cabinet = dbContext.Cabinets.Find(cabinetId);
        // Uses the global filter when the cabinet is not found or is set to use it. Otherwise it
        // uses the cabinet's custom filter.
        cabinetFilter = cabinet == null || cabinet.Settings.UseGlobalFilter ? serviceSettingsManager.GetGlobalFilter() : cabinet.Settings.CustomFilter;
      }

      return cabinetFilter;
    }
  }
}
