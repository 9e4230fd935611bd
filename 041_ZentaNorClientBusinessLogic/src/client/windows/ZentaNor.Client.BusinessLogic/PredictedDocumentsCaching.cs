/*
 * Keeps a local cache of predicted documents in step with the server by using a one-shot timer.
 * Start arms the timer from the stored next sync date and hooks Timer_CallBack, which waits a
 * random delay and then calls StartSynchronization. That method cancels any earlier run and
 * fetches the predicted list. It deletes, registers and updates metadata on the calling thread,
 * then downloads on a background task. SaveSynchronizationResult re-arms the timer: after a
 * success it uses the server's next date, and after an automatic failure it uses a doubling
 * back-off. synchronizationLocker serialises runs: each run resets it on entry and sets it on its
 * exit paths.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Text.RegularExpressions;
using System.Threading;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Rest.Contracts.Models;
using IEventStream = ZentaNor.Client.Common.Contracts.netfx.System.Reactive.IEventStream;

namespace ZentaNor.Client.BusinessLogic
{
   public class PredictedDocumentsCaching : IPredictedDocumentCaching
   {
      /// <summary>
      /// Bounds, in seconds, of the random jitter applied before an automatic run: 0 to 300.
      /// </summary>
      private const int MinSynchronizationDelaySeconds = 0;
      private const int MaxSynchronizationDelaySeconds = 5 * 60;
      private const int MinSynchronizationIncrementalDelayMinutes = 2;
      /// <summary>
      /// Cap on the retry back-off in minutes. Starting from 2 and doubling gives delays of 2, 4,
      /// 8, 16, 32, 32 and so on.
      /// </summary>
      private const int MaxSynchronizationIncrementalDelayMinutes = 32;
      private const int SynchronizationIncrementalDelayStep = 2;
      /// <summary>
      /// Passed as both arguments to timer.Change in Stop to halt the timer.
      /// </summary>
      private const int Disabled = -1;

      private readonly IThreadingTimer timer;
      private readonly IPredictionLocalCachingSynchronizationAdapter predictionLocalCachingSynchronizationAdapter;
      private readonly IZentaNorAdapter zentaNorAdapter;
      private readonly ITaskFactoryHelper taskFactoryHelper;
      private readonly ILocalCachedDocumentsAdapter localCachedDocumentsAdapter;
      private readonly IEchoingSettingsAdapter echoingSettingsAdapter;
      private readonly IPredictedDocumentsHelper predictedDocumentsHelper;
      private readonly IRandomNamesGenerator randomNamesGenerator;
      private readonly IEventStream eventStream;
      private readonly IExceptionLogger exceptionLogger;
      private readonly IUserAdapter userAdapter;

      private bool started;
      /// <summary>
      /// Minutes to wait before the next automatic retry after a failure. Start, Stop and every
      /// success reset it to 2.
      /// </summary>
      private int autoSynchronizationRetryDelay = SynchronizationIncrementalDelayStep;
      /// <summary>
      /// Identifies the server request of the current run, so a later run or Stop can cancel that
      /// request.
      /// </summary>
      private string activeSynchronizationOperationId;
      private CancellationTokenSource cancellationTokenSource;
      private ManualResetEventSlim synchronizationLocker;

      public PredictedDocumentsCaching( IThreadingTimer timer,
         IPredictionLocalCachingSynchronizationAdapter predictionLocalChachingSynchronizationAdapter,
         IZentaNorAdapter zentaNorAdapter,
         ITaskFactoryHelper taskFactoryHelper,
         ILocalCachedDocumentsAdapter localCachedDocumentsAdapter,
         IEchoingSettingsAdapter echoingSettingsAdapter,
         IPredictedDocumentsHelper predictedDocumentsHelper,
         IRandomNamesGenerator randomNamesGenerator,
         IEventStream eventStream,
         IExceptionLogger exceptionLogger,
         IUserAdapter userAdapter )
      {
         this.timer = timer;
         predictionLocalCachingSynchronizationAdapter = predictionLocalChachingSynchronizationAdapter;
         this.zentaNorAdapter = zentaNorAdapter;
         this.taskFactoryHelper = taskFactoryHelper;
         this.localCachedDocumentsAdapter = localCachedDocumentsAdapter;
         this.echoingSettingsAdapter = echoingSettingsAdapter;
         this.predictedDocumentsHelper = predictedDocumentsHelper;
         this.randomNamesGenerator = randomNamesGenerator;
         this.eventStream = eventStream;
         this.exceptionLogger = exceptionLogger;
         this.userAdapter = userAdapter;

         // Starts signalled so the first synchronization does not block.
         synchronizationLocker = new ManualResetEventSlim( true );
         // Evaluated once here. Start re-reads the settings itself and does not consult this
         // property.
         IsPredictedDocumentCachingEnabled = echoingSettingsAdapter.TurnOnPDC && echoingSettingsAdapter.EchoRetention > 0;
      }

      ~PredictedDocumentsCaching()
      {
         if( cancellationTokenSource != null )
         {
            cancellationTokenSource.Dispose();
         }
      }

      public bool IsPredictedDocumentCachingEnabled { get; private set; }

      public void Start()
      {
         // Zero retention clears the cache and the stored next date. It returns before the started
         // and TurnOnPDC checks, so it applies even when the feature is off.
         if( echoingSettingsAdapter.EchoRetention == 0 )
         {
            ClearCache();
            predictionLocalCachingSynchronizationAdapter.DeleteNextSyncDate();
            return;
         }

         // The started flag prevents arming twice and subscribing Timer_CallBack more than once.
         if( started || !echoingSettingsAdapter.TurnOnPDC )
         {
            return;
         }

         autoSynchronizationRetryDelay = SynchronizationIncrementalDelayStep;
         started = true;
         var nextSyncTime = predictionLocalCachingSynchronizationAdapter.GetNextSyncDate();

         // Without a stored date, DateTime.MinValue makes ChangeNextSyncTimerTime fire after 100
         // ms.
         if( !nextSyncTime.HasValue )
         {
            nextSyncTime = DateTime.MinValue;
         }

         ChangeNextSyncTimerTime( nextSyncTime );

         timer.CallBack += Timer_CallBack;
      }

      public void StartSynchronization( bool isAutoSynchronization )
      {
         // A new run supersedes the previous one: its server request and token are cancelled
         // before a new id and token are created.
         zentaNorAdapter.CancelOperation( activeSynchronizationOperationId );
         cancellationTokenSource?.Cancel();
         cancellationTokenSource?.Dispose();

         activeSynchronizationOperationId = Guid.NewGuid().ToString();
         cancellationTokenSource = new CancellationTokenSource();

         var cancellationToken = cancellationTokenSource.Token;
         // Blocks until the previous run's background downloads release the locker, then claims it
         // for this run.
         synchronizationLocker.Wait();
         synchronizationLocker.Reset();

         var userId = userAdapter.GetCurrentUserId().ToResult();
         // A missing user id ends the run without saving a result, so this run does not re-arm the
         // one-shot timer.
         if( cancellationToken.IsCancellationRequested || string.IsNullOrWhiteSpace( userId ) )
         {
            synchronizationLocker.Set();
            return;
         }

         try
         {
            var dailyPredictiveCachingDocumentsOperationResult =
               zentaNorAdapter.GetPredictedLocalCachingDocuments( activeSynchronizationOperationId );
            string nextSyncDate;

            if( !dailyPredictiveCachingDocumentsOperationResult.HasResult )
            {
               SaveSynchronizationResult( userId, null, PredictionLocalCachingSynchronizationResult.SynchronizationFailed, isAutoSynchronization );
               synchronizationLocker.Set();
               return;
            }

            // Item1 holds the predicted documents and Item2 the server's next sync date string.
            var predictedDocumentsForLocalCaching = dailyPredictiveCachingDocumentsOperationResult.Result.Item1;
            nextSyncDate = dailyPredictiveCachingDocumentsOperationResult.Result.Item2;

            var localCachedDocumentsInfo = localCachedDocumentsAdapter.GetDocumentsInfo();
            var cacheDocumentActivitiesCollection =
               predictedDocumentsHelper.BuildCacheDocumentActivitiesCollection( localCachedDocumentsInfo,
                  predictedDocumentsForLocalCaching );

            // Deletions are applied synchronously before any other activity.
            foreach( var deletingItem in cacheDocumentActivitiesCollection.Where( i => i.CacheDocumentActivityType == CacheDocumentActivityType.Deleting ).ToList() )
            {
               predictedDocumentsHelper.DeleteDocument( deletingItem.LocalCachedDocumentInfo );
            }

            var itemsForSynchronization =
               cacheDocumentActivitiesCollection.Where( i => i.CacheDocumentActivityType != CacheDocumentActivityType.Deleting ).ToList();

            // Every non-deleting activity is registered before metadata updates and downloads
            // begin.
            foreach( var itemForSynchronization in itemsForSynchronization )
            {
               predictedDocumentsHelper.RegisterUpdateCacheDocumentActivity( itemForSynchronization );
            }

            foreach( var updatingItem in itemsForSynchronization.Where( i => i.CacheDocumentActivityType == CacheDocumentActivityType.Updating ).ToList() )
            {
               predictedDocumentsHelper.UpdateDocumentMetaData( updatingItem.LocalCachedDocumentInfo );
            }

            // Downloads run off the calling thread. The locker stays reset until this task
            // finishes, so the next StartSynchronization waits for it.
            taskFactoryHelper.StartNew( () =>
            {
               try
               {
               var result = true;
               foreach( var downloadingItem in itemsForSynchronization.Where( i => i.CacheDocumentActivityType == CacheDocumentActivityType.Downloading ).ToList() )
               {
                  // The &= runs every download even after one fails, and any single false marks
                  // the whole run as failed.
                  result &= predictedDocumentsHelper.DownloadDocument( downloadingItem.LocalCachedDocumentInfo, cancellationToken );
               }

               if( !cancellationToken.IsCancellationRequested && result )
               {
                  SaveSynchronizationResult( userId, nextSyncDate, PredictionLocalCachingSynchronizationResult.SynchronizationSucceeded, isAutoSynchronization );
               }
               else
               {
                  SaveSynchronizationResult( userId, null, PredictionLocalCachingSynchronizationResult.SynchronizationFailed, isAutoSynchronization );
               }

               }
               finally
               {
                  // Releasing the locker in finally keeps later runs from blocking if a download
                  // throws.
                  synchronizationLocker.Set();
               }
            } );
         }
         catch( Exception ex )
         {
            // This catch covers only the synchronous part. Exceptions inside the background task
            // do not reach it.
            exceptionLogger.Log( ex, true );
            synchronizationLocker.Set();
            SaveSynchronizationResult( userId, null, PredictionLocalCachingSynchronizationResult.SynchronizationFailed, isAutoSynchronization );
         }
      }

      public void Stop()
      {
         autoSynchronizationRetryDelay = SynchronizationIncrementalDelayStep;
         if( started )
         {
            timer.Change( Disabled, Disabled );
            timer.CallBack -= Timer_CallBack;
            started = false;
            zentaNorAdapter.CancelOperation( activeSynchronizationOperationId );

            cancellationTokenSource?.Cancel();
         }
      }

      private void Timer_CallBack( object state )
      {
         // Random jitter of 0 to 300 seconds, converted to milliseconds, sleeps this timer thread
         // before syncing.
         taskFactoryHelper.ThreadSleep( randomNamesGenerator.GetRandomNumber( MinSynchronizationDelaySeconds, MaxSynchronizationDelaySeconds ) * 1000 );
         StartSynchronization( isAutoSynchronization: true );
      }

      private void SaveSynchronizationResult( string userId, string nextSyncDate, PredictionLocalCachingSynchronizationResult synchronizationResult, bool isAutoSynchronization )
      {
         if( synchronizationResult == PredictionLocalCachingSynchronizationResult.SynchronizationSucceeded )
         {
            // The first run of digits is taken from the date string and read as UTC ticks. For
            // example, "x5y" gives "5", which is 5 ticks. This digit string, not the original
            // text, is what gets stored below.
            const string pattern = "[0-9]+";
            nextSyncDate = Regex.Match( nextSyncDate, pattern ).Value;
            ChangeNextSyncTimerTime( new DateTime( long.Parse( nextSyncDate ), DateTimeKind.Utc ) );
            autoSynchronizationRetryDelay = SynchronizationIncrementalDelayStep;
         }
         else if( isAutoSynchronization )
         {
            // Only automatic failures re-arm the timer. A failed manual run leaves the existing
            // schedule unchanged. For example, with a delay of 8, the timer fires in 8 minutes and
            // the delay becomes 16.
            ChangeNextSyncTimerTime( DateTime.UtcNow.AddMinutes( autoSynchronizationRetryDelay ) );
            autoSynchronizationRetryDelay = Math.Min( MaxSynchronizationIncrementalDelayMinutes, autoSynchronizationRetryDelay * 2 );
         }

         // Stores the digits-only date on success, and null on failure.
         predictionLocalCachingSynchronizationAdapter.SetSynchronizationData( userId, nextSyncDate, synchronizationResult );
         eventStream.Push( new CachedDocumentsSynchronizationResultMessage( synchronizationResult ) );
      }

      private void ChangeNextSyncTimerTime( DateTime? nextSyncTime )
      {
         // MinValue or a time already past schedules the timer for 100 ms; a future time schedules
         // it for the remaining span. The infinite period makes the timer one-shot, so only this
         // method re-arms it.
         timer.Change(
            nextSyncTime.Value == DateTime.MinValue
               ? TimeSpan.FromMilliseconds( 100 )
               : nextSyncTime.Value > DateTime.UtcNow
                  ? nextSyncTime.Value - DateTime.UtcNow
                  : TimeSpan.FromMilliseconds( 100 ),
            Timeout.InfiniteTimeSpan
         );
      }

      private void ClearCache()
      {
         // Deletes every locally cached document through the helper, regardless of prediction
         // state.
         foreach( var localCachedDocumentInfo in localCachedDocumentsAdapter.GetDocumentsInfo() )
         {
            predictedDocumentsHelper.DeleteDocument( localCachedDocumentInfo );
         }
      }
   }
}
