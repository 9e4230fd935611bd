// Stand-in for ReactiveUI 6: IObservedChange and ObservableForProperty, which follow a property chain such as
// x => x.A.B through INotifyPropertyChanged (PropertyChanging for beforeChange), re-subscribing as the links change.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using System.Reflection;

namespace ReactiveUI
{
    public interface IObservedChange<out TSender, out TValue>
    {
        TSender Sender { get; }

        Expression Expression { get; }

        TValue Value { get; }
    }

    internal class ObservedChange<TSender, TValue> : IObservedChange<TSender, TValue>
    {
        public ObservedChange(TSender sender, Expression expression, TValue value = default(TValue))
        {
            Sender = sender;
            Expression = expression;
            Value = value;
        }

        public TSender Sender { get; }

        public Expression Expression { get; }

        public TValue Value { get; }
    }

    public static class ReactiveNotifyPropertyChangedMixin
    {
        /// <summary>
        /// Tells the value of the property chain each time one of its links changes; nothing while a link on the way is null.
        /// With skipInitial the value it has when subscribed is not told.
        /// </summary>
        public static IObservable<IObservedChange<TSender, TValue>> ObservableForProperty<TSender, TValue>(
            this TSender This,
            Expression<Func<TSender, TValue>> property,
            bool beforeChange = false,
            bool skipInitial = true)
        {
            // ReactiveUI throws ArgumentNullException for a null sender. This stub accepts one and
            // tells nothing, since Follow gives it an incomplete link that is filtered out.
            if (property == null)
            {
                throw new ArgumentNullException(nameof(property));
            }

            var members = GetMembers(property.Body);
            var values = Follow(This, members, 0, beforeChange)
                .Where(link => link.Complete)
                .Select(link => (IObservedChange<TSender, TValue>)new ObservedChange<TSender, TValue>(
                    This, property.Body, link.Value == null ? default(TValue) : (TValue)link.Value));

            if (!skipInitial)
            {
                return values;
            }

            return Observable.Create<IObservedChange<TSender, TValue>>(observer =>
            {
                var subscribing = true;
                var subscription = values.Subscribe(change =>
                {
                    if (!subscribing)
                    {
                        observer.OnNext(change);
                    }
                }, observer.OnError, observer.OnCompleted);
                subscribing = false;
                return subscription;
            });
        }

        public static IObservable<TRet> ObservableForProperty<TSender, TValue, TRet>(
            this TSender This,
            Expression<Func<TSender, TValue>> property,
            Func<TValue, TRet> selector,
            bool beforeChange = false)
        {
            return This.ObservableForProperty(property, beforeChange).Select(change => selector(change.Value));
        }

        private struct Link
        {
            public bool Complete;
            public object Value;
        }

        private static IObservable<Link> Follow(object source, IList<MemberInfo> members, int index, bool beforeChange)
        {
            if (source == null)
            {
                return Observable.Return(new Link());
            }

            var member = members[index];
            var isLast = index == members.Count - 1;
            var values = Observable.Defer(() => Observable.Return(GetValue(member, source)))
                .Concat(Notifications(source, member.Name, beforeChange && isLast).Select(_ => GetValue(member, source)));

            if (isLast)
            {
                return values.Select(value => new Link { Complete = true, Value = value });
            }

            return values.Select(value => Follow(value, members, index + 1, beforeChange)).Switch();
        }

        /// <summary>
        /// Only these events are listened to here. ReactiveUI instead asks its registered
        /// ICreatesObservableForProperty services, which can also observe other kinds of objects.
        /// An object that raises none of these events tells only its first value here.
        /// </summary>
        private static IObservable<Unit> Notifications(object source, string name, bool beforeChange)
        {
            if (beforeChange)
            {
                if (source is IReactiveObject reactiveObject)
                {
                    return Observable.FromEvent<PropertyChangingEventHandler, string>(
                            handler => (sender, e) => handler(e.PropertyName),
                            handler => reactiveObject.PropertyChanging += handler,
                            handler => reactiveObject.PropertyChanging -= handler)
                        .Where(changed => IsFor(changed, name))
                        .Select(_ => Unit.Default);
                }

                if (source is INotifyPropertyChanging notifyChanging)
                {
                    return Observable.FromEvent<System.ComponentModel.PropertyChangingEventHandler, string>(
                            handler => (sender, e) => handler(e.PropertyName),
                            handler => notifyChanging.PropertyChanging += handler,
                            handler => notifyChanging.PropertyChanging -= handler)
                        .Where(changed => IsFor(changed, name))
                        .Select(_ => Unit.Default);
                }

                return Observable.Never<Unit>();
            }

            if (source is INotifyPropertyChanged notifyChanged)
            {
                return Observable.FromEvent<PropertyChangedEventHandler, string>(
                        handler => (sender, e) => handler(e.PropertyName),
                        handler => notifyChanged.PropertyChanged += handler,
                        handler => notifyChanged.PropertyChanged -= handler)
                    .Where(changed => IsFor(changed, name))
                    .Select(_ => Unit.Default);
            }

            return Observable.Never<Unit>();
        }

        private static bool IsFor(string changed, string name) => string.IsNullOrEmpty(changed) || changed == name;

        private static object GetValue(MemberInfo member, object source)
        {
            return member is PropertyInfo property ? property.GetValue(source, null) : ((FieldInfo)member).GetValue(source);
        }

        private static List<MemberInfo> GetMembers(Expression body)
        {
            var members = new List<MemberInfo>();
            var current = body;
            while (true)
            {
                while (current is UnaryExpression unary && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked))
                {
                    current = unary.Operand;
                }

                if (current is MemberExpression memberExpression)
                {
                    members.Insert(0, memberExpression.Member);
                    current = memberExpression.Expression;
                    continue;
                }

                if (current is ParameterExpression && members.Count > 0)
                {
                    return members;
                }

                throw new NotSupportedException($"Only property chains such as x => x.A.B can be observed, not '{body}'.");
            }
        }
    }
}
