/*
 * Declares a contract that reports an assembly's version as a string.
 */
namespace ZentaNor.Client.BusinessLogic
{
    public interface IAssemblyVersionProvider
    {
        string GetAssemblyVersion();
    }
}
