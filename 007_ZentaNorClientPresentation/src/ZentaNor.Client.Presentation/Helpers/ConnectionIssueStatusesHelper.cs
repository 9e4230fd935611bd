using ZentaNor.Rest.Contracts.Enums;

namespace ZentaNor.Client.Presentation.Helpers
{
    /// <summary>Tells the statuses of a server call that mean the server could not be reached (rather than a refusal).</summary>
    public static class ConnectionIssueStatusesHelper
    {
        public static bool IsConnectionIssue(OperationStatus status)
        {
            switch (status)
            {
                case OperationStatus.ConnectionIssue:
                case OperationStatus.NoConnection:
                case OperationStatus.ConnectionFailure:
                case OperationStatus.CommunicationError:
                case OperationStatus.ServerUnavailable:
                case OperationStatus.ApiUnreachable:
                    return true;
                default:
                    return false;
            }
        }
    }
}
