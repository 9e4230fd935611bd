/*
 * Error message subclass that also records, at construction, the third-party instance id found in
 * the logical call context.
 */
using System.Runtime.Remoting.Messaging;
using ZentaNor.Client.Common.Infrastructure;

namespace ZentaNor.Client.Common.Models.Messages {
    public class ExtensibilityErrorNotificationOrConnectionIssueMessage : ErrorNotificationOrConnectionIssueMessage {
        private string extensibilityId;

        private void ObtainExtensibilityId() {
            // Reads the value stored under THIRD_PARTY_INSTANCE_ID in the current logical
            // CallContext; it yields null if nothing was stored.
            extensibilityId = (string) CallContext.LogicalGetData(ClientContext.THIRD_PARTY_INSTANCE_ID);
        }

        public ExtensibilityErrorNotificationOrConnectionIssueMessage() {
            // Captured once here, so the id reflects the constructing thread's context, not the
            // context of later readers.
            ObtainExtensibilityId();
        }

        public string ExtensibilityId {
            get { return extensibilityId; }
        }
    }
}
