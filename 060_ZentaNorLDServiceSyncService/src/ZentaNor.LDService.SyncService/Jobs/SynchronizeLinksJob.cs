/*
 * Hangfire job that reconciles one document's stored links with the link list reported by the
 * document server. It loads the document, its cabinet and its links untracked, stops if the
 * document is missing or the cabinet check fails, then fetches links through a per-cabinet client.
 * A second, fresh context attaches the loaded graph so that the reuse, addition and deletion of
 * link rows is saved in one SaveChanges call. Cancellation is checked between each stage, so a
 * cancelled job never writes partial link changes.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using EnsureThat;
using Hangfire;
using NLog;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Persistence.LdServiceStorageContext;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.SyncService.Infrastructure.Extensions;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.Infrastructure.Jobs;
using ZentaNor.LDService.SyncService.JobFilters;
using ZentaNor.LDService.SyncService.Properties;

namespace ZentaNor.LDService.SyncService.Jobs
{
  /// <inheritdoc />
  /// <summary>
  /// Synchronize links to the document in the database by identifier from the document server.
  /// </summary>
  /// <remarks>
  /// Gets document links, compare with database records (add/mark as deleted/update).
  /// </remarks>
  [DisableConcurrentResourceExecution("Links:{0}:{1}", timeoutInSeconds: 1)]
  internal sealed class SynchronizeLinksJob : BaseServiceJob
  {
    private readonly IOperationalDradaZosFactory clientsFactory;

    public SynchronizeLinksJob(
      [NotNull] IStorageContextFactory contextFactory, 
      [NotNull] IBackgroundJobClient backgroundJobClient, 
      [NotNull] IOperationalDradaZosFactory clientsFactory,
      [NotNull] ILoggerProvider loggerProvider)
      : base(contextFactory, backgroundJobClient, loggerProvider)
    {
      EnsureArg.IsNotNull(clientsFactory);

      this.clientsFactory = clientsFactory;
    }

    [Queue("synchronization")]
    [DisplayNameResource(nameof(Resource.SynchronizeDocumentLinksDisplayName))]
    public void Execute([NotNullOrWhiteSpace] string documentId, [NotNullOrWhiteSpace] string cabinetId, IJobCancellationToken cancellationToken)
    {
      EnsureArg.IsNotNullOrWhiteSpace(documentId);
      EnsureArg.IsNotNullOrWhiteSpace(cabinetId);

      var jobName = string.Format(Resource.SynchronizeDocumentLinksDisplayName, documentId);
      Logger.Log(cabinetId, documentId, LogLevel.Debug, string.Format(Resource.JobStartedLogMessage, jobName));

      // Get document
      Document document;
      // The context is disposed right after the read, so the document comes back untracked and
      // must be attached again before saving.
      using (var dbContext = StorageContextFactory.GetStorageContext())
        document = dbContext.Documents.AsNoTracking().Include(d => d.Cabinet).Include(d => d.Links).SingleOrDefault(documentId, cabinetId);

      if (document == null)
      {
        Logger.Log(cabinetId, documentId, LogLevel.Warn, string.Format(Resource.UnableToFindTheDocumentInTheDatabaseToSynchronizeLinks, documentId));
        return;
      }

      if (!CanPerformSyncActionsWith(document.Cabinet, cabinetId, documentId))
        return;

      cancellationToken.ThrowIfCancellationRequested();

      // Get links from the server
      var dradaZo = clientsFactory.GetOperationalDradaZoForCabinet(document.Cabinet);

      cancellationToken.ThrowIfCancellationRequested();

      // The shutdown token is passed so the server call can stop when the host shuts down.
      var ndLinks = dradaZo
        .GetLinksList(document.EnvelopeId, cancellationToken.ShutdownToken)
        .ToResultOrExceptionWithLog(Logger, cabinetId, documentId, Resource.UnableToGetDocumentLinks);

      cancellationToken.ThrowIfCancellationRequested();

      // Store links
      using (var dbContext = StorageContextFactory.GetStorageContext())
      {
        // EF attaches the graph as unchanged, so the change tracker then picks up the edited,
        // added and deleted links made below.
        dbContext.Documents.Attach(document); // Bind already updated data with the document in db

        StoreDocumentLinks(dbContext, document, ndLinks);

        dbContext.SaveChanges();
      }

      Logger.Log(cabinetId, documentId, LogLevel.Debug, string.Format(Resource.JobFinishedLogMessage, jobName));
    }

    private static void StoreDocumentLinks(LdServiceStorageDbContext dbContext, Document document, string[] links)
    {
      // A null list counts as empty, so every stored link is then marked deleted.
      if (links == null)
        links = new string[0];

      // Reversing before building the stack makes Pop return existing links in their original
      // order. With stored links A, B, C and two server links, A and B get the new ids and C is
      // deleted; with four server links, A, B and C are reused and one new link is added.
      var availableLinks = new Stack<DocumentLink>(document.Links.Reverse());

      foreach (var link in links)
      {
        DocumentLink newDocumentLink = availableLinks.Any() ? availableLinks.Pop() : new DocumentLink().SideEffect(dl => document.Links.Add(dl));

        newDocumentLink.LinkedDocumentId = link;
        newDocumentLink.UpdatedUtc = DateTime.UtcNow;
      }

      // Links that no server entry reused are removed when SaveChanges runs.
      availableLinks.ToList().ForEach(dbContext.SetDeletedState);
    }
  }
}
