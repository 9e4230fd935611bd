#if !COM
namespace ZentaNor.Client.Common.Infrastructure
{
    using System;
    using System.ComponentModel;

    using ZentaNor.Client.Common.Contracts.Interfaces;
    using ZentaNor.Client.Common.Helpers;

    /// <summary>
    /// Contains extension methods for <see cref="IObservable{T}"/>.
    /// </summary>
    public static class ObservableExtensions
    {
        /// <summary>
        /// Similar to <see cref="System.ObservableExtensions"/>.<see cref="System.ObservableExtensions.Subscribe{T}(IObservable{T},Action{T},Action{Exception})"/>,
        /// this method does it work in the same manner, but executes an onNext and an onExceptionLinked with a try-catch-log block.
        /// </summary>
        /// <typeparam name="T">The type of the notification value.</typeparam>
        /// <param name="source">Observable sequence to subscribe to.</param>
        /// <param name="onNext">Action to invoke for each element in the observable sequence.</param>
        /// <param name="exceptionLogger">The exception logger.</param>
        /// <param name="onError">Action to invoke upon exceptional termination of the observable sequence.</param>
        /// <returns><see cref="IDisposable"/>.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static IDisposable SubscribeSafe<T>(
            this IObservable<T> source, Action<T> onNext, IExceptionLogger exceptionLogger, Action<Exception> onError = null)
        {
            Guard.ArgumentNotNull(source, nameof(source));
            Guard.ArgumentNotNull(onNext, nameof(onNext));
            Guard.ArgumentNotNull(exceptionLogger, nameof(exceptionLogger));

            return source.Subscribe(
                obj =>
                    {
                        exceptionLogger.Process(() => { onNext(obj); });
                    },
                onError == null ? new Action<Exception>(exceptionLogger.Handle) : ex =>
                    {
                        exceptionLogger.Log(ex);
                        exceptionLogger.Process(() => { onError(ex); }); // ensures, that we will always try to call an onError method, even if logging breaks
                    });
        }
    }
}
#endif
