/*
 * Request-reply message for an extensibility instance. The sender keeps the ManualResetEventSlim
 * it passed in, and a handler answers through SetAuthenticationResult.
 */
using System.Threading;

namespace ZentaNor.Client.Common.Models.Messages
{
    public class ExtensibilityLoginRequireMessage
    {
        private bool? authenticationEnabled;

        public ExtensibilityLoginRequireMessage(ManualResetEventSlim locker, string extensibilityInstanceId)
        {
            Locker = locker;
            ExtensibilityInstanceId = extensibilityInstanceId;
        }

        private ManualResetEventSlim Locker { get; set; }
        public string ExtensibilityInstanceId { get; private set; }

        public bool? GetAuthenticationEnabled() {
            return authenticationEnabled;
        }

        public void SetAuthenticationResult(bool? isAuthenticationEnabled) {
            // The answer is stored before the event is set, so code waiting on the event reads it.
            // Null is a distinct answer from false.
            authenticationEnabled = isAuthenticationEnabled;
            Locker.Set();
        }
    }
}
