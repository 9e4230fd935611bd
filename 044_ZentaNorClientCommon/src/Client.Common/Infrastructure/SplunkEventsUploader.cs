/*
 * Buffers JSON event strings through a data adapter keyed by the current user and sends them in
 * batches to the REST service's LogToSplunk call. Enqueue stores and counts each event, and every
 * 30th stored event raises ThresholdReached, which the constructor wires to Upload. A timer also
 * calls Upload every 30 minutes. Upload drains the user's pending logs and moves them to a failed
 * store if the send is rejected. UploadFailedLogs resends that failed store after a matching
 * LoginMessage. Both uploads take the same semaphore, so their read-and-send steps do not overlap.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Infrastructure.Tracing;
using ZentaNor.Rest.Contracts.Controllers;

namespace ZentaNor.Client.Common.Infrastructure
{
    public class SplunkEventsUploader : ISplunkEventsUploader, IDisposable
    {
        private readonly IRestApiFacade restApiFacade;
        private readonly ITaskFactoryHelper taskFactoryHelper;
        private readonly ISplunkDataAdapter splunkDataAdapter;
        private readonly IUserAdapter userAdapter;
        private readonly IExceptionLogger exceptionLogger;

        private Timer timer;
        private SemaphoreSlim uploadSemaphore;
        private SemaphoreSlim enqueueSemaphore;
        /// <summary>
        /// Counts events stored since the last threshold upload; only Enqueue changes it, and only
        /// while holding enqueueSemaphore.
        /// </summary>
        private int recordsCounter;

        private int uploadThreshold = 30;
        /// <summary>
        /// 30 minutes in milliseconds (1000 * 60 * 30 = 1,800,000), used as both the first due time
        /// and the period of the timer.
        /// </summary>
        private int timerInterval = 1000 * 60 * 30;
        /// <summary>
        /// Set once UploadFailedLogs has found a user id; after that, both the login filter and the
        /// method itself skip any further failed-log upload for the life of this instance.
        /// </summary>
        private bool areFailedLogsSent;

        public SplunkEventsUploader(
            IRestApiFacade restApiFacade,
            ITaskFactoryHelper taskFactoryHelper,
            ISplunkDataAdapter splunkDataAdapter,
            IUserAdapter userAdapter,
            IEventStream eventStream,
            IExceptionLogger exceptionLogger)
        {
            this.restApiFacade = restApiFacade;
            this.taskFactoryHelper = taskFactoryHelper;
            this.splunkDataAdapter = splunkDataAdapter;
            this.userAdapter = userAdapter;
            this.exceptionLogger = exceptionLogger;

            // Only login messages passing IsRenviDexMessage start the failed-log resend, and only
            // while it has not been done yet.
            eventStream.Of<LoginMessage>()
                .Where(x => x.IsRenviDexMessage() && !areFailedLogsSent)
                .Subscribe(_ => UploadFailedLogs());

            timer = new Timer(_ => Upload(), null, timerInterval, timerInterval);
            uploadSemaphore = new SemaphoreSlim(1, 1);
            enqueueSemaphore = new SemaphoreSlim(1, 1);

            ThresholdReached += (sender, args) => Upload();
        }

        public event EventHandler ThresholdReached;

        public void Enqueue(string splunkEventJson)
        {
            enqueueSemaphore.Wait();
            try
            {
                // Blocks on the user id task; the event is stored under the same id that Upload
                // later reads by.
                splunkDataAdapter.AddSplunkLog(splunkEventJson, userAdapter.GetCurrentUserId().Result);

                ++recordsCounter;

                // With the threshold of 30, the 30th stored event raises the event and the count
                // restarts at zero; if AddSplunkLog throws, the counter is not incremented.
                if (recordsCounter >= uploadThreshold)
                {
                    ThresholdReached?.Invoke(this, EventArgs.Empty);
                    recordsCounter = 0;
                }
            }
            catch (Exception exception)
            {
                exceptionLogger.Log(exception);
            }
            finally
            {
                enqueueSemaphore.Release();
            }
        }

        public Task Upload() => taskFactoryHelper.StartNew(() =>
        {
            uploadSemaphore.Wait();
            try
            {
                var userId = userAdapter.GetCurrentUserId().Result;
                // Without a user id nothing is read, so stored logs stay in place for a later run.
                if (string.IsNullOrEmpty(userId))
                {
                    return;
                }

                // Logs are deleted while being read, so after this point logsForSending holds the
                // only copy, and a rejected send must store them again below.
                var logsForSending = splunkDataAdapter.ReadAllSplunkLogsAndDeleteFromDatabase(userId);
                var splunkEvents = logsForSending.Select(i => i.SerializedLog).ToList();

                if (!splunkEvents.Any())
                {
                    return;
                }

                var response = restApiFacade.V2.Service.LogToSplunk(splunkEvents);
                if (response.IsSuccessful)
                {
                    return;
                }

                // A rejected send moves the whole batch to the failed store that UploadFailedLogs
                // reads; if the send throws instead, this step is skipped and only the exception
                // is logged.
                foreach (var splunkLog in logsForSending)
                {
                    splunkDataAdapter.AddFailedSplunkLog(splunkLog);
                }
            }
            catch (Exception ex)
            {
                exceptionLogger.Log(ex);
            }
            finally
            {
                uploadSemaphore.Release();
            }
        });

        /// <summary>
        /// The task from StartNew is not returned, so callers cannot await this upload.
        /// </summary>
        public void UploadFailedLogs() => taskFactoryHelper.StartNew(() =>
        {
            if (areFailedLogsSent)
            {
                return;
            }

            uploadSemaphore.Wait();
            try
            {
                var userId = userAdapter.GetCurrentUserId().Result;
                if (string.IsNullOrEmpty(userId))
                {
                    return;
                }

                // Set before sending, so later logins do not start another attempt even if this
                // send fails or throws.
                areFailedLogsSent = true;

                var logsForSending = splunkDataAdapter.ReadAllFailedSplunkLogsAndDeleteFromDatabase(userId);
                var splunkEvents = logsForSending.Select(i => i.SerializedLog).ToList();

                if (!splunkEvents.Any())
                {
                    return;
                }

                var response = restApiFacade.V2.Service.LogToSplunk(splunkEvents);
                if (response.IsSuccessful)
                {
                    return;
                }

                // Failed logs that are rejected again are not stored again; each one is written to
                // the trace instead.
                foreach (var splunkLog in logsForSending)
                {
                    TracingHelper.WriteSplunkEvent("{0}", splunkLog);
                }
            }
            catch (Exception ex)
            {
                exceptionLogger.Log(ex);
            }
            finally
            {
                uploadSemaphore.Release();
            }
        });

        /// <summary>
        /// Disposes the timer first so no further Upload ticks start, then both semaphores.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                timer?.Dispose();
                uploadSemaphore?.Dispose();
                enqueueSemaphore?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
