// Stand-in for ReactiveUI 6: ReactiveObject and its change notifications (PropertyChanging/PropertyChanged,
// Changing/Changed observables, suppressed and delayed notifications, RaiseAndSetIfChanged, RaisePropertyChanged).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Threading;

namespace ReactiveUI
{
    public delegate void PropertyChangingEventHandler(object sender, PropertyChangingEventArgs e);

    public interface IReactivePropertyChangedEventArgs<out TSender>
    {
        string PropertyName { get; }

        TSender Sender { get; }
    }

    /// <summary>
    /// Internal in this stub, unlike ReactiveUI, where this event args class is public.
    /// </summary>
    internal class ReactivePropertyChangedEventArgs<TSender> : PropertyChangedEventArgs, IReactivePropertyChangedEventArgs<TSender>
    {
        public ReactivePropertyChangedEventArgs(TSender sender, string propertyName) : base(propertyName)
        {
            Sender = sender;
        }

        public TSender Sender { get; }
    }

    public interface IReactiveObject : INotifyPropertyChanged
    {
        event PropertyChangingEventHandler PropertyChanging;

        void RaisePropertyChanging(string propertyName);

        void RaisePropertyChanged(string propertyName);
    }

    /// <summary>A view model base whose property changes are told through events and observables.</summary>
    public class ReactiveObject : IReactiveObject
    {
        private readonly Subject<IReactivePropertyChangedEventArgs<IReactiveObject>> changing = new Subject<IReactivePropertyChangedEventArgs<IReactiveObject>>();
        private readonly Subject<IReactivePropertyChangedEventArgs<IReactiveObject>> changed = new Subject<IReactivePropertyChangedEventArgs<IReactiveObject>>();
        private readonly Subject<Exception> thrownExceptions = new Subject<Exception>();
        private readonly object delayLock = new object();
        private int suppressCount;
        private int delayCount;
        private List<string> delayedNames = new List<string>();

        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;

        public IObservable<IReactivePropertyChangedEventArgs<IReactiveObject>> Changing => changing;

        public IObservable<IReactivePropertyChangedEventArgs<IReactiveObject>> Changed => changed;

        /// <summary>Errors thrown by observers of Changing/Changed and by the ObservableAsPropertyHelpers of this object.</summary>
        public IObservable<Exception> ThrownExceptions => thrownExceptions;

        public IDisposable SuppressChangeNotifications()
        {
            Interlocked.Increment(ref suppressCount);
            return Disposable.Create(() => Interlocked.Decrement(ref suppressCount));
        }

        public bool AreChangeNotificationsEnabled() => Volatile.Read(ref suppressCount) == 0;

        /// <summary>Holds PropertyChanged notifications back until the result is disposed, then raises each name once.</summary>
        public IDisposable DelayChangeNotifications()
        {
            Interlocked.Increment(ref delayCount);
            return Disposable.Create(() =>
            {
                if (Interlocked.Decrement(ref delayCount) > 0)
                {
                    return;
                }

                List<string> names;
                lock (delayLock)
                {
                    names = delayedNames;
                    delayedNames = new List<string>();
                }

                foreach (var name in names)
                {
                    RaisePropertyChanged(name);
                }
            });
        }

        public void RaisePropertyChanging(string propertyName)
        {
            if (!AreChangeNotificationsEnabled() || Volatile.Read(ref delayCount) > 0)
            {
                return;
            }

            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
            Notify(changing, propertyName);
        }

        public void RaisePropertyChanged(string propertyName)
        {
            if (!AreChangeNotificationsEnabled())
            {
                return;
            }

            if (Volatile.Read(ref delayCount) > 0)
            {
                lock (delayLock)
                {
                    if (!delayedNames.Contains(propertyName))
                    {
                        delayedNames.Add(propertyName);
                    }
                }

                return;
            }

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            Notify(changed, propertyName);
        }

        internal void ReportException(Exception exception)
        {
            if (thrownExceptions.HasObservers)
            {
                thrownExceptions.OnNext(exception);
            }
            else
            {
                RxApp.DefaultExceptionHandler.OnNext(exception);
            }
        }

        private void Notify(Subject<IReactivePropertyChangedEventArgs<IReactiveObject>> subject, string propertyName)
        {
            if (!subject.HasObservers)
            {
                return;
            }

            try
            {
                subject.OnNext(new ReactivePropertyChangedEventArgs<IReactiveObject>(this, propertyName));
            }
            catch (Exception exception)
            {
                ReportException(exception);
            }
        }
    }

    public static class IReactiveObjectExtensions
    {
        /// <summary>Sets the field and raises PropertyChanging/PropertyChanged when the value really changes.</summary>
        public static TRet RaiseAndSetIfChanged<TObj, TRet>(this TObj This, ref TRet backingField, TRet newValue, [CallerMemberName] string propertyName = null)
            where TObj : IReactiveObject
        {
            if (EqualityComparer<TRet>.Default.Equals(backingField, newValue))
            {
                return newValue;
            }

            This.RaisePropertyChanging(propertyName);
            backingField = newValue;
            This.RaisePropertyChanged(propertyName);
            return newValue;
        }

        public static void RaisePropertyChanged<TSender>(this TSender This, [CallerMemberName] string propertyName = null)
            where TSender : IReactiveObject
        {
            This.RaisePropertyChanged(propertyName);
        }
    }
}
