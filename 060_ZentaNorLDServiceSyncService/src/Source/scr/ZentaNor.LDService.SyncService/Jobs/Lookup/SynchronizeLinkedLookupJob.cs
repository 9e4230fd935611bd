/*
 * Copies one page of a linked (parent-child) lookup from the remote operational service into local
 * storage for one profile attribute definition. Each run loads the definition and a client,
 * requests a page that resumes from the skip token kept on the definition's sync session, and
 * turns each row with a child key into a lookup item. The run then stores the page's skip token
 * and the updated row count in one save. Finally it hands a flag and the page size to the base
 * class, which closes the session or enqueues another run of this job.
 */
using System.Linq;
using Hangfire;
using Hangfire.Server;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.Persistence.LdServiceStorageContext;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.SyncService.Infrastructure.Extensions;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.JobFilters;
using ZentaNor.Rest.Client.DTO;
using ZentaNor.Rest.Client.Enums;

namespace ZentaNor.LDService.SyncService.Jobs.Lookup
{
   /// <summary>
   ///    A job, which synchronizes linked lookup for profile attribute definition
   /// </summary>
   [DisableConcurrentResourceExecution("Lookup:{0}:{1}", 1)]
   internal sealed class SynchronizeLinkedLookupJob : BaseSynchronizeLookupJob
   {
      /// <summary>
      /// Columns requested from the remote parent-child lookup; each one feeds a field of the
      /// lookup item built below, so a column dropped here would leave that field unfilled.
      /// </summary>
      private static readonly NdParentChildLookupColumnName[] parentChildLookupColumnsToFetch = new[]
                                                                                                {
                                                                                                    NdParentChildLookupColumnName.parentkey,
                                                                                                    NdParentChildLookupColumnName.parentdescription,
                                                                                                    NdParentChildLookupColumnName.childkey,
                                                                                                    NdParentChildLookupColumnName.childdescription,
                                                                                                    NdParentChildLookupColumnName.childaccess,
                                                                                                    NdParentChildLookupColumnName.childclosed,
                                                                                                    NdParentChildLookupColumnName.childdefaulting,
                                                                                                    NdParentChildLookupColumnName.childhold,
                                                                                                    NdParentChildLookupColumnName.childuser
                                                                                                };

      /// <summary>
      /// Adds no state of its own; every dependency is forwarded to the base class.
      /// </summary>
      public SynchronizeLinkedLookupJob([NotNull] IStorageContextFactory contextFactory,
                                        [NotNull] IBackgroundJobClient backgroundJobClient,
                                        [NotNull] IServiceSettingsManager serviceSettingsManager,
                                        [NotNull] IOperationalDradaZosFactory clientsFactory,
                                        [NotNull] ILoggerProvider loggerProvider)
         : base(contextFactory, backgroundJobClient, serviceSettingsManager, clientsFactory, loggerProvider)
      {
      }

      /// <summary>
      /// The count argument is passed to the remote fetch and again to the next enqueued run, so
      /// every page of one session uses the same count.
      /// </summary>
      [DisplayNameResource(nameof(Properties.Resource.SynchronizeLinkedLookupJobDisplayName))]
      public override void Execute(string repositoryId, int attributeId, int count, IJobCancellationToken cancellationToken)
      {
         var displayName = string.Format(Properties.Resource.SynchronizeLinkedLookupJobDisplayName, repositoryId, attributeId);
         Logger.Debug(Properties.Resource.JobStartedLogMessage, displayName);

         // Returns without fetching or saving anything when the definition or the operational
         // client cannot be obtained.
         if (!TryGetAttributeDefinitionAndOperationalClient(repositoryId, attributeId, true, cancellationToken,
                                                            out ProfileAttributeDefinition definition, out var dradaZo))
         {
            return;
         }

         // Checked before the remote call so a cancelled job does no network work.
         cancellationToken.ThrowIfCancellationRequested();
         // The skip token saved by the previous run is passed back, so each run continues from
         // where the last page ended.
         var result = dradaZo.GetParentChildLookup(repositoryId, attributeId, count, definition.SyncSession.SkipToken, parentChildLookupColumnsToFetch,
                                                    cancellationToken.ShutdownToken)
                              .ToResultOrExceptionWithLog(Logger);

         using (var context = StorageContextFactory.GetStorageContext())
         {
            // Attaching lets this context track the changes made below to the definition's sync
            // session, so that SaveChanges writes them.
            context.ProfileAttributeDefinitions.Attach(definition);
            // Rows with a null or empty child key are skipped and do not add to the session count.
            foreach (var parentChild in result.Items.Where(l => !string.IsNullOrEmpty(l.ChildKey)))
            {
               cancellationToken.ThrowIfCancellationRequested();
               var lookupItem = new NdLookupItem
                                {
                                    Key               = parentChild.ChildKey,
                                    Parent            = parentChild.ParentKey,
                                    ParentDescription = parentChild.ParentDescription,
                                    Description       = parentChild.ChildDescription,
                                    Defaulting        = parentChild.ChildDefaulting,
                                    Hold              = parentChild.ChildHold,
                                    User              = parentChild.ChildUser,
                                    Closed            = parentChild.ChildClosed,
                                    Access            = parentChild.ChildAccess
                                };

               UpdateLookup(context, definition, lookupItem);

               // Counts only the rows written, summed across all pages of the session.
               definition.SyncSession.Count++;
            }

            // Saved together with the lookup rows, so the stored rows and the resume point are
            // written by the same SaveChanges.
            definition.SyncSession.SkipToken = result.SkipToken;
            context.SaveChanges();

            // The flag is true when this page returned no skip token.
            var hasMorePages = string.IsNullOrEmpty(result.SkipToken);
            CloseSessionOrEnqueueSynchronizeLookupJob<SynchronizeLinkedLookupJob>(context, hasMorePages, count, definition);
         }

         Logger.Debug(Properties.Resource.JobFinishedLogMessage, displayName);
      }
   }
}
