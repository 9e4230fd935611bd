namespace ZentaNor.Client.Common.Interfaces
{
    /// <summary>
    /// Helper for providing invalidation functionality in settings UI.
    /// Actually, WPF provide helper static partial class "CommandManager", which contain only one method "InvalidateRequerySuggested"
    /// because it's unavailable in plugins < Office2010 (for example, Office2007) it was used helper for decoupling this logic from business logic.
    /// </summary>
    public interface ICommandManagerHelper
    {
        /// <summary>
        /// Lets callers ask WPF to re-query command CanExecute states, as
        /// CommandManager.InvalidateRequerySuggested does.
        /// </summary>
        void InvalidateRequerySuggested();
    }
}
