// Stand-in for ReactiveUI 6: RxApp, the schedulers and the last-resort exception handler that the other types use.
// The main-thread scheduler runs work at once (there is no dispatcher to post to here); a WPF host sets a
// DispatcherScheduler itself at start.
using System;
using System.Reactive;
using System.Reactive.Concurrency;

namespace ReactiveUI
{
    public static class RxApp
    {
        static RxApp()
        {
            MainThreadScheduler = ImmediateScheduler.Instance;
            TaskpoolScheduler = TaskPoolScheduler.Default;
            DefaultExceptionHandler = Observer.Create<Exception>(exception =>
                throw new InvalidOperationException(
                    "An error reached no ThrownExceptions subscriber of a ReactiveUI object or command.", exception));
        }

        public static IScheduler MainThreadScheduler { get; set; }

        public static IScheduler TaskpoolScheduler { get; set; }

        /// <summary>Gets the errors that no ThrownExceptions subscriber took.</summary>
        public static IObserver<Exception> DefaultExceptionHandler { get; set; }

        /// <summary>When true, AddRange/InsertRange tell their items in one collection change instead of one each.</summary>
        public static bool SupportsRangeNotifications { get; set; }
    }
}
