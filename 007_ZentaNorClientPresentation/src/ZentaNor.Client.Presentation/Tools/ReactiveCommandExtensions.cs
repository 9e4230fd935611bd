using System;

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
    }
}
