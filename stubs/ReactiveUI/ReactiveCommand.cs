// Stand-in for ReactiveUI 6: ReactiveCommand (Create, CreateAsyncTask), IReactiveCommand, InvokeCommand and ToCommand.
// A command is an ICommand whose CanExecute follows an observable and is false while it runs; each run's
// result is told to its subscribers, its errors to ThrownExceptions.
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ReactiveUI
{
    public interface IReactiveCommand : ICommand, IDisposable
    {
        IObservable<bool> IsExecuting { get; }

        IObservable<Exception> ThrownExceptions { get; }
    }

    public interface IReactiveCommand<out T> : IReactiveCommand, IObservable<T>
    {
    }

    public static class ReactiveCommand
    {
        /// <summary>A command whose result is the parameter it was executed with.</summary>
        public static ReactiveCommand<object> Create(IObservable<bool> canExecute = null, IScheduler scheduler = null)
        {
            return new ReactiveCommand<object>(canExecute, Observable.Return, scheduler);
        }

        public static ReactiveCommand<T> CreateAsyncTask<T>(Func<object, Task<T>> executeAsync, IScheduler scheduler = null)
        {
            return CreateAsyncTask(null, executeAsync, scheduler);
        }

        public static ReactiveCommand<T> CreateAsyncTask<T>(IObservable<bool> canExecute, Func<object, Task<T>> executeAsync, IScheduler scheduler = null)
        {
            return new ReactiveCommand<T>(canExecute, parameter => Observable.FromAsync(() => executeAsync(parameter)), scheduler);
        }

        public static ReactiveCommand<Unit> CreateAsyncTask(Func<object, Task> executeAsync, IScheduler scheduler = null)
        {
            return CreateAsyncTask(null, executeAsync, scheduler);
        }

        public static ReactiveCommand<Unit> CreateAsyncTask(IObservable<bool> canExecute, Func<object, Task> executeAsync, IScheduler scheduler = null)
        {
            return new ReactiveCommand<Unit>(canExecute, parameter => Observable.FromAsync(() => executeAsync(parameter)), scheduler);
        }
    }

    /// <summary>
    /// ReactiveUI 6's ReactiveCommand&lt;T&gt; also has ExecuteAsync and CanExecuteObservable, but
    /// this stub does not. Here a run starts only through Execute, and whether the command can
    /// execute is read only through CanExecute and CanExecuteChanged.
    /// </summary>
    public class ReactiveCommand<T> : IReactiveCommand<T>
    {
        private readonly Func<object, IObservable<T>> executeAsync;
        private readonly IScheduler scheduler;
        private readonly Subject<T> results = new Subject<T>();
        private readonly BehaviorSubject<bool> isExecuting = new BehaviorSubject<bool>(false);
        private readonly Subject<Exception> thrownExceptions = new Subject<Exception>();
        private readonly IObservable<bool> canExecute;
        private readonly SingleAssignmentDisposable canExecuteSubscription = new SingleAssignmentDisposable();
        private int canExecuteConnected;
        private volatile bool canExecuteLatest;
        private EventHandler canExecuteChanged;
        private int runningCount;

        public ReactiveCommand(IObservable<bool> canExecute, Func<object, IObservable<T>> executeAsync, IScheduler scheduler = null)
        {
            this.executeAsync = executeAsync ?? throw new ArgumentNullException(nameof(executeAsync));
            this.scheduler = scheduler ?? RxApp.MainThreadScheduler;

            this.canExecute = (canExecute ?? Observable.Return(true))
                .CombineLatest(isExecuting, (can, running) => can && !running)
                .DistinctUntilChanged();
        }

        /// <summary>As in ReactiveUI 6, the can-execute observable is connected on the first CanExecute call or handler.</summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                ConnectCanExecute();
                canExecuteChanged += value;
            }
            remove => canExecuteChanged -= value;
        }

        public IObservable<bool> IsExecuting => isExecuting.DistinctUntilChanged().ObserveOn(scheduler);

        public IObservable<Exception> ThrownExceptions => thrownExceptions.ObserveOn(scheduler);

        public bool CanExecute(object parameter)
        {
            ConnectCanExecute();
            return canExecuteLatest;
        }

        /// <summary>
        /// Runs the command when it can execute (nothing when it cannot) and tells the result to the subscribers;
        /// an error goes to ThrownExceptions.
        /// </summary>
        public void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            if (System.Threading.Interlocked.Increment(ref runningCount) == 1)
            {
                isExecuting.OnNext(true);
            }

            IObservable<T> run;
            try
            {
                run = executeAsync(parameter);
            }
            catch (Exception exception)
            {
                run = Observable.Throw<T>(exception);
            }

            run.ObserveOn(scheduler)
                .Do(results.OnNext)
                .Finally(() =>
                {
                    if (System.Threading.Interlocked.Decrement(ref runningCount) == 0)
                    {
                        isExecuting.OnNext(false);
                    }
                })
                .Subscribe(_ => { }, ReportException);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return results.Subscribe(observer);
        }

        public void Dispose()
        {
            canExecuteSubscription.Dispose();
            results.OnCompleted();
            isExecuting.OnCompleted();
            thrownExceptions.OnCompleted();
        }

        private void ConnectCanExecute()
        {
            if (System.Threading.Interlocked.Exchange(ref canExecuteConnected, 1) == 0)
            {
                canExecuteSubscription.Disposable = canExecute.Subscribe(
                    value =>
                    {
                        canExecuteLatest = value;
                        scheduler.Schedule(() => canExecuteChanged?.Invoke(this, EventArgs.Empty));
                    },
                    ReportException);
            }
        }

        private void ReportException(Exception exception)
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
    }

    public static class ReactiveCommandMixins
    {
        /// <summary>Executes the command with each value of the observable, when the command can execute.</summary>
        public static IDisposable InvokeCommand<T>(this IObservable<T> This, ICommand command)
        {
            return This.Subscribe(value =>
            {
                if (command.CanExecute(value))
                {
                    command.Execute(value);
                }
            });
        }

        /// <summary>A command that can execute while the observable last told true.</summary>
        public static ReactiveCommand<object> ToCommand(this IObservable<bool> This, IScheduler scheduler = null)
        {
            return ReactiveCommand.Create(This, scheduler);
        }
    }
}
