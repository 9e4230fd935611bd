/*
 * Extends the error message with an extensibility instance ID, read from the logical call context
 * when the message is constructed. The ID is null if that slot was never set on the current
 * logical flow.
 */
using System.Runtime.Remoting.Messaging;

namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    public class ExtensibilityErrorNotificationOrConnectionIssueMessage : ErrorNotificationOrConnectionIssueMessage
    {
        private string extensibilityId;

        private void ObtainExtensibilityId()
        {
            extensibilityId = (string)CallContext.LogicalGetData("3dPartyInstanceId");
        }
        
        public ExtensibilityErrorNotificationOrConnectionIssueMessage()
        {
            this.ObtainExtensibilityId();
        }

        public string ExtensibilityId => extensibilityId;
    }
}
