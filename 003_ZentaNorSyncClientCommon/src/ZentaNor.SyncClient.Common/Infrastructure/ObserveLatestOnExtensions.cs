/*
 * Delivers values, the error and the completion on the given scheduler, keeping at most one drain
 * scheduled or running at a time. Each source notification is stored under the gate lock and then
 * asks for a drain. The drain loops, taking whatever is stored, until nothing is left, so values
 * that arrive while the observer is slow are replaced rather than queued.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace ZentaNor.SyncClient.Common.Infrastructure
{
    /// <summary>
    /// ObserveOn that drops stale values: while the scheduler has not yet delivered a value,
    /// newer values replace it, so a slow observer only ever sees the latest one.
    /// </summary>
    public static class ObserveLatestOnExtensions
    {
        public static IObservable<T> ObserveLatestOn<T>(this IObservable<T> source, IScheduler scheduler)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (scheduler == null) throw new ArgumentNullException(nameof(scheduler));

            return Observable.Create<T>(observer =>
            {
                var gate = new object();
                // True from the moment a drain is scheduled until that drain finds nothing to
                // deliver; while it is true, new notifications only update the stored state.
                var pending = false;
                var hasValue = false;
                var latest = default(T);
                Exception error = null;
                var completed = false;
                // Holds the latest scheduled drain, so disposing the subscription also cancels a
                // drain that has not started yet.
                var scheduled = new SerialDisposable();

                void Drain()
                {
                    while (true)
                    {
                        T value;
                        bool deliver;
                        Exception e;
                        bool done;
                        lock (gate)
                        {
                            // Take and clear under the lock: if values 1, 2 and 3 arrive before
                            // the scheduler runs, the first schedules the drain, the next two
                            // overwrite latest, and only 3 is delivered; resetting latest drops
                            // the reference to the delivered value.
                            deliver = hasValue;
                            value = latest;
                            hasValue = false;
                            latest = default(T);
                            e = error;
                            done = completed;
                            // Pending is cleared in the same lock as the empty check: a value
                            // arriving just after sees pending false and schedules a new drain,
                            // one arriving before is taken by this loop.
                            if (!deliver && e == null && !done)
                            {
                                pending = false;
                                return;
                            }
                        }

                        if (deliver)
                        {
                            // Observer calls run outside the lock, so the source can keep storing
                            // values while the observer is busy.
                            observer.OnNext(value);
                        }

                        // A stored value goes out before the error or completion; after either,
                        // the drain returns with pending still true, so later notifications
                        // schedule nothing.
                        if (e != null)
                        {
                            observer.OnError(e);
                            return;
                        }
                        else if (done)
                        {
                            observer.OnCompleted();
                            return;
                        }
                    }
                }

                void ScheduleDrain()
                {
                    var schedule = false;
                    lock (gate)
                    {
                        if (!pending)
                        {
                            pending = true;
                            schedule = true;
                        }
                    }

                    if (schedule)
                    {
                        scheduled.Disposable = scheduler.Schedule(Drain);
                    }
                }

                var subscription = source.Subscribe(
                    value =>
                    {
                        lock (gate)
                        {
                            latest = value;
                            hasValue = true;
                        }

                        ScheduleDrain();
                    },
                    ex =>
                    {
                        lock (gate)
                        {
                            error = ex;
                        }

                        ScheduleDrain();
                    },
                    () =>
                    {
                        lock (gate)
                        {
                            completed = true;
                        }

                        ScheduleDrain();
                    });

                return new CompositeDisposable(subscription, scheduled);
            });
        }
    }
}
