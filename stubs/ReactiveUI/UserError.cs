// Stand-in for ReactiveUI 6: UserError, an error told to the handlers that the program registered (the latest
// first), which answer how to go on; with no handler that answers, the result fails with UnhandledUserErrorException.
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace ReactiveUI
{
    public enum RecoveryOptionResult
    {
        CancelOperation,
        RetryOperation,
        FailOperation,
    }

    public class UserError
    {
        private static readonly List<Func<UserError, IObservable<RecoveryOptionResult>>> handlers = new List<Func<UserError, IObservable<RecoveryOptionResult>>>();

        public UserError(string errorMessage, Exception innerException = null)
        {
            ErrorMessage = errorMessage;
            InnerException = innerException;
        }

        public string ErrorMessage { get; }

        public Exception InnerException { get; }

        public static IObservable<RecoveryOptionResult> Throw(string errorMessage, Exception innerException = null)
        {
            return Throw(new UserError(errorMessage, innerException));
        }

        public static IObservable<RecoveryOptionResult> Throw(UserError error)
        {
            Func<UserError, IObservable<RecoveryOptionResult>>[] registered;
            lock (handlers)
            {
                registered = handlers.ToArray();
            }

            for (var i = registered.Length - 1; i >= 0; i--)
            {
                var answer = registered[i](error);
                if (answer != null)
                {
                    return answer;
                }
            }

            return Observable.Throw<RecoveryOptionResult>(new UnhandledUserErrorException(error));
        }

        /// <summary>Registers a handler until the result is disposed; a handler that returns null leaves the error to the earlier ones.</summary>
        public static IDisposable RegisterHandler(Func<UserError, IObservable<RecoveryOptionResult>> handler)
        {
            lock (handlers)
            {
                handlers.Add(handler);
            }

            return Disposable.Create(() =>
            {
                lock (handlers)
                {
                    handlers.Remove(handler);
                }
            });
        }
    }

    public class UnhandledUserErrorException : Exception
    {
        public UnhandledUserErrorException(UserError error)
            : base(error.ErrorMessage, error.InnerException)
        {
        }
    }
}
