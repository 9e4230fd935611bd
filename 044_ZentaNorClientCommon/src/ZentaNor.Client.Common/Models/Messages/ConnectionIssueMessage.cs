/*
 * Message whose only data is an error text for a connection issue.
 */
namespace ZentaNor.Client.Common.Models.Messages
{
    public class ConnectionIssueMessage
    {
        public ConnectionIssueMessage()
        {
        }

        public string ErrorMessage { get; set; }
    }
}
