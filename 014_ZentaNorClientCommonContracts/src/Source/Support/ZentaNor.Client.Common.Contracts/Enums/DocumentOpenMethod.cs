/*
 * Three document open methods. Default is 0.
 */
namespace ZentaNor.Client.Common.Contracts.Enums
{
    public enum DocumentOpenMethod
    {
        Default,
        CommandLine,
        ByExplorer
    }
}
