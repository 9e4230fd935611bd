/*
 * Contract for running an Action or Func<T> under exception handling, with overloads taking an
 * onException callback, and for handling or logging an Exception directly.
 */
using System;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IExceptionLogger
    {
        void Process(Action action);

        void Process(Action action, Action onException);

        T Process<T>(Func<T> func);

        T Process<T>(Func<T> func, Func<T> onException);

        void Handle(Exception e);

        void Log(Exception e);
    }
}
