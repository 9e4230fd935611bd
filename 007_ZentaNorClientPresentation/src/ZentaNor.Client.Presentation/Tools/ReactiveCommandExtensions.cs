using System;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Infrastructure;

namespace ReactiveUI
{
    /// <summary>
    /// The presentation's shorthand for a command that runs an action with the result of each execution.
    /// </summary>
    public static class ReactiveCommandExtensions
    {
        public static ReactiveCommand<T> OnExecuteCompleted<T>(this ReactiveCommand<T> command, Action<T> onExecuted)
        {
            command.Subscribe(onExecuted);
            return command;
        }

        /// <summary>As above; what the action throws is logged when a logger is given.</summary>
        public static ReactiveCommand<T> OnExecuteCompleted<T>(this ReactiveCommand<T> command, Action<T> onExecuted, IExceptionLogger exceptionLogger)
        {
            if (exceptionLogger == null)
            {
                return command.OnExecuteCompleted(onExecuted);
            }

            command.SubscribeSafe(onExecuted, exceptionLogger);
            return command;
        }
    }
}
