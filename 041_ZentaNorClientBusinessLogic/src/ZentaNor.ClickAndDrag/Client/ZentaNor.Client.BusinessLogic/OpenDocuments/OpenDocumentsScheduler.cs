/*
 * Runs the inspector's check periodically: once immediately when started, then every CheckInterval
 * minutes on the supplied Rx scheduler. Event-stream messages drive it. Logout stops it and
 * requires an explicit Start. Going offline stops it. Login, going online, and document-closed
 * messages restart it only while no explicit start is awaited. Start and Stop are serialized by a
 * one-slot semaphore, and the current timer subscription lives in a SerialDisposable, so each
 * restart disposes the previous timer.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using IEventStream = ZentaNor.Client.Common.Contracts.netfx.System.Reactive.IEventStream;

namespace ZentaNor.Client.BusinessLogic.OpenDocuments
{
    /// <summary>
    /// This is a simple scheduler which does not handle exceptions. Failed tasks will stop the scheduler!
    /// It is designed to start the scheduled action as soon as possible without delaying the first execution at all.
    /// </summary>
    public class OpenDocumentsScheduler : IOpenDocumentsScheduler, IHierarchicalDisposable
    {
        private readonly IOpenedDocumentsSettings settings;
        private readonly IEventStream eventStream;
        private readonly IScheduler asyncSchedulerInstance;
        private readonly IOpenDocumentsInspector inspector;
        /// <summary>
        /// This one-slot semaphore is not reentrant, so Start, which already holds it, calls Stop
        /// with isSyncronized true to avoid waiting on it a second time.
        /// </summary>
        private readonly SemaphoreSlim startStopSemaphore;
        /// <summary>
        /// Assigning a new subscription disposes the old one, which ends its ticks; assigning null
        /// just stops them.
        /// </summary>
        private readonly SerialDisposable timer;

        /// <summary>
        /// Cancelled on every stop or restart; each Start creates a fresh source.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Options are consumed and cleared by the first tick after a start.
        /// </summary>
        private OpenDocumentsCheckOptions checkOptions;
        /// <summary>
        /// Starts true, so event messages do not start checks until the public Start runs. Start
        /// clears the flag, and so does Stop with the default argument.
        /// </summary>
        private volatile bool waitForExplicitStart = true;

        /// <summary>
        /// Constructs a new period task scheduler instance.
        /// </summary>
        public OpenDocumentsScheduler(
            IOpenDocumentsInspector inspector,
            IScheduler asyncSchedulerInstance,
            IEventStream eventStream,
            IOpenedDocumentsSettings settings)
        {
            this.inspector = inspector;
            this.asyncSchedulerInstance = asyncSchedulerInstance;
            this.eventStream = eventStream;
            this.settings = settings;

            ResourcesToRelease = new ResourceContainer();
            timer = new SerialDisposable().DisposeWith(this);
            startStopSemaphore = new SemaphoreSlim(1, 1).DisposeWith(this);

            InitializeSubscriptions();
        }

        public IResourceContainer ResourcesToRelease { get; }

        private void InitializeSubscriptions()
        {
            eventStream.Of<OnlineStateChangedMessage>()
                .Subscribe(OnlineStateChanged)
                .DisposeWith(this);

            // Logout sets the flag, so later login, online and document-closed messages are
            // ignored until Start is called explicitly.
            eventStream.Of<LogoutMessage>()
                .Subscribe(_ => Stop(true))
                .DisposeWith(this);

            eventStream.Of<LoginMessage>()
                .Where(_ => !waitForExplicitStart)
                .Subscribe(_ => Start())
                .DisposeWith(this);

            // A closed document restarts the schedule with its details, so the immediate first
            // tick checks with them.
            eventStream.Of<DocumentClosedMessage>()
                .Where(_ => !waitForExplicitStart)
                .Subscribe(messgae => Start(new OpenDocumentsCheckOptions() {
                    TriggerSource = messgae.TriggerSource,
                    ClosedDocumentId = messgae.DocumentId,
                    ClosedDocumentUser = messgae.UserId,
                    ClosedDocumentVersion = messgae.Version
                }))
                .DisposeWith(this);
        }

        /// <summary>
        /// Online restarts only if no explicit start is awaited; offline stops but clears the flag,
        /// so the next online message restarts.
        /// </summary>
        private void OnlineStateChanged(OnlineStateChangedMessage onlineStateChangedMessage)
        {
            if (onlineStateChangedMessage.IsOnline)
            {
                if (!waitForExplicitStart)
                {
                    Start();
                }
            }
            else
            {
                Stop();
            }
        }

        /// <summary>
        /// isSyncronized true means the caller already holds the semaphore. The flag is set, any
        /// running check is signalled to cancel, and the timer subscription is disposed.
        /// </summary>
        private void Stop(bool isSyncronized, bool waitForExplicitStart)
        {
            if (!isSyncronized)
            {
                startStopSemaphore.Wait();
            }

            try
            {
                this.waitForExplicitStart = waitForExplicitStart;
                cancellationTokenSource?.Cancel();
                timer.Disposable = null;
            }
            finally
            {
                if (!isSyncronized)
                {
                    startStopSemaphore.Release();
                }
            }
        }

        /// <summary>
        /// Example: with CheckInterval 5, checks run at start, then after 5 and 10 minutes, and so
        /// on, because the timer's first due time is now. checkOptions is stored before Stop runs,
        /// and Stop leaves it untouched.
        /// </summary>
        private void Start(OpenDocumentsCheckOptions checkOptions)
        {
            startStopSemaphore.Wait();
            try
            {
                this.checkOptions = checkOptions;
                Stop(true, false);
                cancellationTokenSource = new CancellationTokenSource();
                timer.Disposable =
                    Observable.Timer(DateTimeOffset.UtcNow, TimeSpan.FromMinutes(settings.CheckInterval),
                            asyncSchedulerInstance)
                        .SubscribeOn(asyncSchedulerInstance)
                        .Subscribe(_ =>
                        {
                            inspector.Check(cancellationTokenSource.Token, this.checkOptions);
                            // Cleared after use, so the periodic ticks that follow check without
                            // closed-document details.
                            this.checkOptions = null;
                        });
            }
            finally
            {
                startStopSemaphore.Release();
            }
        }

        /// <summary>
        /// Starts the timer
        /// </summary>
        public void Start()
        {
            Start(null);
        }

        /// <summary>
        /// Stops the schedule timer
        /// </summary>
        /// <param name="waitForExplicitStart">Does the scheduler have to wait for an explicit start?</param>
        public void Stop(bool waitForExplicitStart = false)
        {
            Stop(false, waitForExplicitStart);
        }

        /// <summary>
        /// Disposes the registered subscriptions and resources, then cancels and disposes the
        /// current token source so a running check can see cancellation.
        /// </summary>
        public void Dispose()
        {
            ResourcesToRelease.Dispose();
            cancellationTokenSource?.Cancel();
            cancellationTokenSource?.Dispose();
        }
    }
}
