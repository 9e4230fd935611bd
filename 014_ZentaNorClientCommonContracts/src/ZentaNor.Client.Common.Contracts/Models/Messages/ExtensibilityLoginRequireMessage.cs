/*
 * Lets one thread request extensibility authentication and wait for the answer on the supplied
 * ManualResetEventSlim. A handler calls SetAuthenticationResult, and the released waiter then
 * reads the value through GetAuthenticationEnabled.
 */
using System.Threading;

namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    public class ExtensibilityLoginRequireMessage
    {
        private System.Threading.ManualResetEventSlim Locker { get; set; }

        public string ExtensibilityInstanceId { get; private set; }

        private bool? authenticationEnabled;

        public ExtensibilityLoginRequireMessage(ManualResetEventSlim locker, string extensibilityInstanceId)
        {
            Locker = locker;
            ExtensibilityInstanceId = extensibilityInstanceId;
        }

        public bool? GetAuthenticationEnabled()
        {
            return authenticationEnabled;
        }

        /// <summary>
        /// The result is stored before the event is set, so a released waiter never reads a stale
        /// value. A null result stays null.
        /// </summary>
        public void SetAuthenticationResult(bool? isAuthenticationEnabled)
        {
            authenticationEnabled = isAuthenticationEnabled;
            Locker.Set();
        }
    }
}
