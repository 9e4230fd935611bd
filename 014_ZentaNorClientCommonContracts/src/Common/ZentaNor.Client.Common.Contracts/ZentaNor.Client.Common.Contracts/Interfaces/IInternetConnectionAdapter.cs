/*
 * Reports internet connectivity and supplies a message describing a connection issue.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface IInternetConnectionAdapter
{
    bool IsInternetConnected();
    string GetConnectionIssueMessage();
}
