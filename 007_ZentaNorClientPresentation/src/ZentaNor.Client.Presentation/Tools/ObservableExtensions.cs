using System;
using System.Reactive.Linq;
using ReactiveUI;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Infrastructure;

namespace ZentaNor.Client.Presentation.Tools
{
    /// <summary>
    /// Observes view model sequences on the UI thread (<see cref="RxApp.MainThreadScheduler"/>) and runs their handlers
    /// through the exception logger.
    /// </summary>
    public static class ObservableExtensions
    {
        public static IObservable<T> ObserveOnUI<T>(this IObservable<T> source)
        {
            return source.ObserveOn(RxApp.MainThreadScheduler);
        }

        public static IDisposable SubscribeUISafe<T>(this IObservable<T> source, Action<T> onNext, IExceptionLogger exceptionLogger, Action<Exception> onError = null)
        {
            return source.ObserveOnUI().SubscribeSafe(onNext, exceptionLogger, onError);
        }

        /// <summary>
        /// Runs <paramref name="onExecuted"/> with the result of each execution of the command, logging what it throws.
        /// </summary>
        public static ReactiveCommand<T> OnExecuteCompletedSafe<T>(this ReactiveCommand<T> command, Action<T> onExecuted, IExceptionLogger exceptionLogger)
        {
            command.SubscribeSafe(onExecuted, exceptionLogger);
            return command;
        }
    }
}
