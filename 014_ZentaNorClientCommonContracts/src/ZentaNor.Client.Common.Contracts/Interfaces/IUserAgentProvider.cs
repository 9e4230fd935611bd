/*
 * Builds the user agent string; publishing exceptions to Splunk is on by default.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IUserAgentProvider
    {
        string GetUserAgentString(bool publishExceptionsToSplunk = true);
    }
}
