// Stand-in for ReactiveUI 6: WhenAny / WhenAnyValue over several property expressions (the arities the suite calls).
using System;
using System.Linq.Expressions;
using System.Reactive.Linq;

namespace ReactiveUI
{
    /// <summary>
    /// Only the property counts written below exist in this stub. ReactiveUI defines WhenAny and
    /// WhenAnyValue for every count from one to twelve properties, so a call with a count that is
    /// skipped here, such as WhenAny over four, five or six properties, builds against the library
    /// but not against this stub.
    /// </summary>
    public static class WhenAnyMixin
    {
        public static IObservable<T1> WhenAnyValue<TSender, T1>(this TSender This,
            Expression<Func<TSender, T1>> property1)
        {
            return This.ObservableForProperty(property1, false, false).Select(x => x.Value);
        }

        public static IObservable<Tuple<T1, T2>> WhenAnyValue<TSender, T1, T2>(this TSender This,
            Expression<Func<TSender, T1>> property1,
            Expression<Func<TSender, T2>> property2)
        {
            return Observable.CombineLatest(
                This.ObservableForProperty(property1, false, false).Select(x => x.Value),
                This.ObservableForProperty(property2, false, false).Select(x => x.Value),
                (v1, v2) => Tuple.Create(v1, v2));
        }

        public static IObservable<Tuple<T1, T2, T3>> WhenAnyValue<TSender, T1, T2, T3>(this TSender This,
            Expression<Func<TSender, T1>> property1,
            Expression<Func<TSender, T2>> property2,
            Expression<Func<TSender, T3>> property3)
        {
            return Observable.CombineLatest(
                This.ObservableForProperty(property1, false, false).Select(x => x.Value),
                This.ObservableForProperty(property2, false, false).Select(x => x.Value),
                This.ObservableForProperty(property3, false, false).Select(x => x.Value),
                (v1, v2, v3) => Tuple.Create(v1, v2, v3));
        }

        public static IObservable<Tuple<T1, T2, T3, T4>> WhenAnyValue<TSender, T1, T2, T3, T4>(this TSender This,
            Expression<Func<TSender, T1>> property1,
            Expression<Func<TSender, T2>> property2,
            Expression<Func<TSender, T3>> property3,
            Expression<Func<TSender, T4>> property4)
        {
            return Observable.CombineLatest(
                This.ObservableForProperty(property1, false, false).Select(x => x.Value),
                This.ObservableForProperty(property2, false, false).Select(x => x.Value),
                This.ObservableForProperty(property3, false, false).Select(x => x.Value),
                This.ObservableForProperty(property4, false, false).Select(x => x.Value),
                (v1, v2, v3, v4) => Tuple.Create(v1, v2, v3, v4));
        }

        public static IObservable<TRet> WhenAnyValue<TSender, TRet, T1>(this TSender This,
            Expression<Func<TSender, T1>> property1,
            Func<T1, TRet> selector)
        {
            return This.ObservableForProperty(property1, false, false).Select(x => selector(x.Value));
        }

        public static IObservable<TRet> WhenAnyValue<TSender, TRet, T1, T2>(this TSender This,
            Expression<Func<TSender, T1>> property1,
            Expression<Func<TSender, T2>> property2,
            Func<T1, T2, TRet> selector)
        {
            return Observable.CombineLatest(
                This.ObservableForProperty(property1, false, false).Select(x => x.Value),
                This.ObservableForProperty(property2, false, false).Select(x => x.Value),
                selector);
        }

        public static IObservable<TRet> WhenAnyValue<TSender, TRet, T1, T2, T3>(this TSender This,
            Expression<Func<TSender, T1>> property1,
            Expression<Func<TSender, T2>> property2,
            Expression<Func<TSender, T3>> property3,
            Func<T1, T2, T3, TRet> selector)
        {
            return Observable.CombineLatest(
                This.ObservableForProperty(property1, false, false).Select(x => x.Value),
                This.ObservableForProperty(property2, false, false).Select(x => x.Value),
                This.ObservableForProperty(property3, false, false).Select(x => x.Value),
                selector);
        }

        public static IObservable<TRet> WhenAnyValue<TSender, TRet, T1, T2, T3, T4>(this TSender This,
            Expression<Func<TSender, T1>> property1,
            Expression<Func<TSender, T2>> property2,
            Expression<Func<TSender, T3>> property3,
            Expression<Func<TSender, T4>> property4,
            Func<T1, T2, T3, T4, TRet> selector)
        {
            return Observable.CombineLatest(
                This.ObservableForProperty(property1, false, false).Select(x => x.Value),
                This.ObservableForProperty(property2, false, false).Select(x => x.Value),
                This.ObservableForProperty(property3, false, false).Select(x => x.Value),
                This.ObservableForProperty(property4, false, false).Select(x => x.Value),
                selector);
        }

        public static IObservable<TRet> WhenAnyValue<TSender, TRet, T1, T2, T3, T4, T5, T6, T7, T8>(this TSender This,
            Expression<Func<TSender, T1>> property1,
            Expression<Func<TSender, T2>> property2,
            Expression<Func<TSender, T3>> property3,
            Expression<Func<TSender, T4>> property4,
            Expression<Func<TSender, T5>> property5,
            Expression<Func<TSender, T6>> property6,
            Expression<Func<TSender, T7>> property7,
            Expression<Func<TSender, T8>> property8,
            Func<T1, T2, T3, T4, T5, T6, T7, T8, TRet> selector)
        {
            return Observable.CombineLatest(
                This.ObservableForProperty(property1, false, false).Select(x => x.Value),
                This.ObservableForProperty(property2, false, false).Select(x => x.Value),
                This.ObservableForProperty(property3, false, false).Select(x => x.Value),
                This.ObservableForProperty(property4, false, false).Select(x => x.Value),
                This.ObservableForProperty(property5, false, false).Select(x => x.Value),
                This.ObservableForProperty(property6, false, false).Select(x => x.Value),
                This.ObservableForProperty(property7, false, false).Select(x => x.Value),
                This.ObservableForProperty(property8, false, false).Select(x => x.Value),
                selector);
        }

        public static IObservable<TRet> WhenAny<TSender, TRet, T1>(this TSender This,
            Expression<Func<TSender, T1>> property1,
            Func<IObservedChange<TSender, T1>, TRet> selector)
        {
            return This.ObservableForProperty(property1, false, false).Select(selector);
        }

        public static IObservable<TRet> WhenAny<TSender, TRet, T1, T2>(this TSender This,
            Expression<Func<TSender, T1>> property1,
            Expression<Func<TSender, T2>> property2,
            Func<IObservedChange<TSender, T1>, IObservedChange<TSender, T2>, TRet> selector)
        {
            return Observable.CombineLatest(
                This.ObservableForProperty(property1, false, false),
                This.ObservableForProperty(property2, false, false),
                selector);
        }

        public static IObservable<TRet> WhenAny<TSender, TRet, T1, T2, T3>(this TSender This,
            Expression<Func<TSender, T1>> property1,
            Expression<Func<TSender, T2>> property2,
            Expression<Func<TSender, T3>> property3,
            Func<IObservedChange<TSender, T1>, IObservedChange<TSender, T2>, IObservedChange<TSender, T3>, TRet> selector)
        {
            return Observable.CombineLatest(
                This.ObservableForProperty(property1, false, false),
                This.ObservableForProperty(property2, false, false),
                This.ObservableForProperty(property3, false, false),
                selector);
        }

        public static IObservable<TRet> WhenAny<TSender, TRet, T1, T2, T3, T4, T5, T6, T7>(this TSender This,
            Expression<Func<TSender, T1>> property1,
            Expression<Func<TSender, T2>> property2,
            Expression<Func<TSender, T3>> property3,
            Expression<Func<TSender, T4>> property4,
            Expression<Func<TSender, T5>> property5,
            Expression<Func<TSender, T6>> property6,
            Expression<Func<TSender, T7>> property7,
            Func<IObservedChange<TSender, T1>, IObservedChange<TSender, T2>, IObservedChange<TSender, T3>, IObservedChange<TSender, T4>, IObservedChange<TSender, T5>, IObservedChange<TSender, T6>, IObservedChange<TSender, T7>, TRet> selector)
        {
            return Observable.CombineLatest(
                This.ObservableForProperty(property1, false, false),
                This.ObservableForProperty(property2, false, false),
                This.ObservableForProperty(property3, false, false),
                This.ObservableForProperty(property4, false, false),
                This.ObservableForProperty(property5, false, false),
                This.ObservableForProperty(property6, false, false),
                This.ObservableForProperty(property7, false, false),
                selector);
        }

        public static IObservable<TRet> WhenAny<TSender, TRet, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(this TSender This,
            Expression<Func<TSender, T1>> property1,
            Expression<Func<TSender, T2>> property2,
            Expression<Func<TSender, T3>> property3,
            Expression<Func<TSender, T4>> property4,
            Expression<Func<TSender, T5>> property5,
            Expression<Func<TSender, T6>> property6,
            Expression<Func<TSender, T7>> property7,
            Expression<Func<TSender, T8>> property8,
            Expression<Func<TSender, T9>> property9,
            Expression<Func<TSender, T10>> property10,
            Func<IObservedChange<TSender, T1>, IObservedChange<TSender, T2>, IObservedChange<TSender, T3>, IObservedChange<TSender, T4>, IObservedChange<TSender, T5>, IObservedChange<TSender, T6>, IObservedChange<TSender, T7>, IObservedChange<TSender, T8>, IObservedChange<TSender, T9>, IObservedChange<TSender, T10>, TRet> selector)
        {
            return Observable.CombineLatest(
                This.ObservableForProperty(property1, false, false),
                This.ObservableForProperty(property2, false, false),
                This.ObservableForProperty(property3, false, false),
                This.ObservableForProperty(property4, false, false),
                This.ObservableForProperty(property5, false, false),
                This.ObservableForProperty(property6, false, false),
                This.ObservableForProperty(property7, false, false),
                This.ObservableForProperty(property8, false, false),
                This.ObservableForProperty(property9, false, false),
                This.ObservableForProperty(property10, false, false),
                selector);
        }

        public static IObservable<TRet> WhenAny<TSender, TRet, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(this TSender This,
            Expression<Func<TSender, T1>> property1,
            Expression<Func<TSender, T2>> property2,
            Expression<Func<TSender, T3>> property3,
            Expression<Func<TSender, T4>> property4,
            Expression<Func<TSender, T5>> property5,
            Expression<Func<TSender, T6>> property6,
            Expression<Func<TSender, T7>> property7,
            Expression<Func<TSender, T8>> property8,
            Expression<Func<TSender, T9>> property9,
            Expression<Func<TSender, T10>> property10,
            Expression<Func<TSender, T11>> property11,
            Func<IObservedChange<TSender, T1>, IObservedChange<TSender, T2>, IObservedChange<TSender, T3>, IObservedChange<TSender, T4>, IObservedChange<TSender, T5>, IObservedChange<TSender, T6>, IObservedChange<TSender, T7>, IObservedChange<TSender, T8>, IObservedChange<TSender, T9>, IObservedChange<TSender, T10>, IObservedChange<TSender, T11>, TRet> selector)
        {
            return Observable.CombineLatest(
                This.ObservableForProperty(property1, false, false),
                This.ObservableForProperty(property2, false, false),
                This.ObservableForProperty(property3, false, false),
                This.ObservableForProperty(property4, false, false),
                This.ObservableForProperty(property5, false, false),
                This.ObservableForProperty(property6, false, false),
                This.ObservableForProperty(property7, false, false),
                This.ObservableForProperty(property8, false, false),
                This.ObservableForProperty(property9, false, false),
                This.ObservableForProperty(property10, false, false),
                This.ObservableForProperty(property11, false, false),
                selector);
        }

    }
}
