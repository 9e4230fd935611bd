/*
 * Forwards requests to re-evaluate command CanExecute states to the WPF CommandManager, behind an
 * interface so callers can substitute it.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using System.Windows.Input;

namespace ZentaNor.Client.Common.Infrastructure
{
    public class CommandManagerHelper : ICommandManagerHelper
    {
        public void InvalidateRequerySuggested()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        public CommandManagerHelper ()
        {
        }
    }
}
