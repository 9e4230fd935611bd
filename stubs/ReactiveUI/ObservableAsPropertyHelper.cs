// Stand-in for ReactiveUI 6: ObservableAsPropertyHelper and ToProperty, an output property that takes the latest
// value of an observable and raises the owner's property change for it.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace ReactiveUI
{
    /// <summary>
    /// ReactiveUI's helper exposes ThrownExceptions for a failing source, but this one has none.
    /// Such errors go to RxApp.DefaultExceptionHandler through the subscription's error handler.
    /// </summary>
    public sealed class ObservableAsPropertyHelper<T> : IDisposable
    {
        private readonly IDisposable subscription;
        private T lastValue;

        public ObservableAsPropertyHelper(IObservable<T> observable, Action<T> onChanged, T initialValue = default(T), IScheduler scheduler = null)
            : this(observable, onChanged, null, initialValue, scheduler)
        {
        }

        internal ObservableAsPropertyHelper(IObservable<T> observable, Action<T> onChanged, Action<T> onChanging, T initialValue, IScheduler scheduler)
        {
            if (observable == null)
            {
                throw new ArgumentNullException(nameof(observable));
            }

            // A value told while the helper is being made only sets Value: its owner's property cannot be read before.
            var constructing = true;
            lastValue = initialValue;
            subscription = observable
                .ObserveOn(scheduler ?? RxApp.MainThreadScheduler)
                .Subscribe(
                    value =>
                    {
                        if (EqualityComparer<T>.Default.Equals(value, lastValue))
                        {
                            return;
                        }

                        if (constructing)
                        {
                            lastValue = value;
                            return;
                        }

                        onChanging?.Invoke(value);
                        lastValue = value;
                        onChanged?.Invoke(value);
                    },
                    RxApp.DefaultExceptionHandler.OnNext);
            constructing = false;
        }

        public T Value => lastValue;

        public void Dispose()
        {
            subscription.Dispose();
        }
    }

    public static class OAPHCreationHelperMixin
    {
        public static ObservableAsPropertyHelper<TRet> ToProperty<TObj, TRet>(
            this IObservable<TRet> This,
            TObj owner,
            Expression<Func<TObj, TRet>> property,
            TRet initialValue = default(TRet),
            IScheduler scheduler = null)
            where TObj : IReactiveObject
        {
            var name = GetPropertyName(property);
            var helper = new ObservableAsPropertyHelper<TRet>(
                This.Catch<TRet, Exception>(exception =>
                {
                    ReportException(owner, exception);
                    return Observable.Empty<TRet>();
                }),
                _ => owner.RaisePropertyChanged(name),
                _ => owner.RaisePropertyChanging(name),
                initialValue,
                scheduler ?? RxApp.MainThreadScheduler);
            return helper;
        }

        public static ObservableAsPropertyHelper<TRet> ToProperty<TObj, TRet>(
            this IObservable<TRet> This,
            TObj owner,
            Expression<Func<TObj, TRet>> property,
            out ObservableAsPropertyHelper<TRet> result,
            TRet initialValue = default(TRet),
            IScheduler scheduler = null)
            where TObj : IReactiveObject
        {
            result = This.ToProperty(owner, property, initialValue, scheduler);
            return result;
        }

        private static void ReportException(IReactiveObject owner, Exception exception)
        {
            if (owner is ReactiveObject reactiveObject)
            {
                reactiveObject.ReportException(exception);
            }
            else
            {
                RxApp.DefaultExceptionHandler.OnNext(exception);
            }
        }

        private static string GetPropertyName<TObj, TRet>(Expression<Func<TObj, TRet>> property)
        {
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            if (body is MemberExpression member && member.Expression is ParameterExpression)
            {
                return member.Member.Name;
            }

            throw new ArgumentException("The property must be given as x => x.Property.", nameof(property));
        }
    }
}
