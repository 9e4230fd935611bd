/*
 * Runs a named macro with any number of arguments and returns a bool.
 */
namespace ZentaNor.Client.Common.Interfaces
{
    public interface IVbaMacro
    {
        bool RunMacro(string name, params object[] args);
    }
}
