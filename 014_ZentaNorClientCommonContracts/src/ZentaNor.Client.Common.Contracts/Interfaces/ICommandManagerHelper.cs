/*
 * One parameterless call, InvalidateRequerySuggested, reachable through an injectable interface.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface ICommandManagerHelper
    {
        void InvalidateRequerySuggested();
    }
}
