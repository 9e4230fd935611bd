/*
 * Runs requests through a pool of worker threads and publishes each outcome to subscribed
 * observers. Enqueue adds requests to a shared blocking queue, and each thread started by Start
 * takes requests from it and passes them to the subclass's DoWork. Each result goes out through
 * OnComplete and each exception through OnException. Stop completes the observers, closes the
 * queue and waits until every worker has drained it. Subscriptions are kept in a concurrent set so
 * workers can read it while observers join or leave.
 */
namespace ZentaNor.Client.Common.Infrastructure
{
    using System;
    using System.Collections.Concurrent;
    using ConcurrentCollections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive;
    using System.Reactive.Disposables;
    using System.Reactive.Subjects;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Observable producer/consumer base
    /// </summary>
    /// <typeparam name="TRequest">The type of the request.</typeparam>
    /// <typeparam name="TResult">The type of the result.</typeparam>
    /// <remarks>
    /// It supports "next", "complete" and "error" notifications.
    /// It manages worker thread creation and cleanup and enqueues requests.
    /// </remarks>
    public abstract class ProducerConsumerBase<TRequest, TResult> :
        ObservableBase<TResult>
    {
        #region Member variables

        /// <summary>
        /// Created without a capacity bound, so Enqueue never waits for space, and workers block on
        /// it while it is empty.
        /// </summary>
        private readonly BlockingCollection<TRequest> queue;

        private readonly List<Thread> workerThreads;

        /// <summary>
        /// A set, so subscribing the same observer twice registers it only once.
        /// </summary>
        private readonly ConcurrentHashSet<IObserver<TResult>> observers;

        #endregion
        #region Constructor

        protected ProducerConsumerBase()
        {
            observers = new ConcurrentHashSet<IObserver<TResult>>();
            queue = new BlockingCollection<TRequest>();

            workerThreads = new List<Thread>();
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets a value indicating whether this instance can enqueue.
        /// </summary>
        public bool CanEnqueue
        {
            // Turns false once Stop has run, and an Enqueue after that makes the queue throw.
            get { return !queue.IsAddingCompleted; }
        }

        /// <summary>
        /// Gets the queue.
        /// </summary>
        protected BlockingCollection<TRequest> Queue
        {
            get { return queue; }
        }

        /// <summary>
        /// Gets the queue length.
        /// </summary>
        public int QueueLength
        {
            get { return queue.Count; }
        }

        /// <summary>
        /// Gets the active threads.
        /// </summary>
        public int ActiveThreads
        {
            get
            {
                return workerThreads.Count(thread => thread.IsAlive);
            }
        }

        #endregion Public properties

        #region Protected methods

        protected virtual void OnComplete(TRequest request, TResult result)
        {
            foreach (var observer in observers)
            {
                observer.OnNext(result);
            }
        }

        /// <summary>
        /// Also receives exceptions thrown by observers inside OnComplete, because both calls share
        /// one try block in Consume.
        /// </summary>
        protected virtual void OnException(TRequest request, Exception exception)
        {
            foreach (var observer in observers)
            {
                observer.OnError(exception);
            }
        }

        #endregion Protected methods

        #region Private methods

        private void Consume()
        {
            // Waits while the queue is empty and ends only after CompleteAdding has been called
            // and every remaining request has been taken, so queued work still finishes after
            // Stop.
            foreach (var request in queue.GetConsumingEnumerable())
            {
                try
                {
                    var result = DoWork(request);
                    OnComplete(request, result);
                }
                catch (Exception e)
                {
                    // A failed request does not end the worker, which goes on to the next request.
                    OnException(request, e);
                }
            }
        }

        #endregion Private methods

        #region Public methods

        public virtual void Enqueue(TRequest request)
        {
            queue.Add(request);
        }

        /// <summary>
        /// Starts the specified worker count.
        /// </summary>
        /// <param name="workerCount">The worker count.</param>
        public void Start(int workerCount)
        {
            // Each call adds workerCount more threads to any already running, and a count of zero
            // or less starts none; for example, Start(2) called twice leaves four workers sharing
            // one queue.
            for (var index = 0; index < workerCount; index++)
            {
                var thread = new Thread(Consume)
                {
                    Name = GetType().Name
                };
                workerThreads.Add(thread);
                thread.Start();
            }
        }

        /// <summary>
        /// Stops this instance.
        /// </summary>
        public virtual void Stop()
        {
            // Observers are completed before the queue is closed, while workers may still be
            // handling queued requests.
            foreach (var observer in observers)
            {
                observer.OnCompleted();
            }
            queue.CompleteAdding();
            // The joins run in parallel, but Stop returns only after every worker thread has
            // ended.
            Parallel.ForEach(workerThreads, thread => thread.Join());
        }

        #endregion Public methods

        /// <summary>
        /// Performs the work.
        /// </summary>
        /// <returns></returns>
        protected abstract TResult DoWork(TRequest request);

        protected override IDisposable SubscribeCore(IObserver<TResult> observer)
        {
            var added = observers.Add(observer);
            if (!added)
            {
                // A duplicate subscription gets a no-op handle, so only the first handle can
                // remove the observer.
                return Disposable.Empty;
            }

            return new Unsubscriber(observers, observer);
        }

        #region Helper classes

        private class Unsubscriber : IDisposable
        {
            private readonly ConcurrentHashSet<IObserver<TResult>> observers;
            private readonly IObserver<TResult> observer;

            public Unsubscriber(ConcurrentHashSet<IObserver<TResult>> observers, IObserver<TResult> observer)
            {
                this.observers = observers;
                this.observer = observer;
            }

            /// <summary>
            /// Removes the observer from the set the workers read, so later results skip it.
            /// </summary>
            public void Dispose()
            {
                if (observer != null)
                {
                    observers.TryRemove(observer);
                }
            }
        }

        #endregion
    }
}
