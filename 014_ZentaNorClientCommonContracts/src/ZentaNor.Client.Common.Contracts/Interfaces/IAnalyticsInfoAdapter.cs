/*
 * A get and set pair for one string of logged environment info.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IAnalyticsInfoAdapter
    {
        string GetLoggedEnvironmentInfo();
        void SetLoggedEnvironmentInfo(string data);
    }
}
