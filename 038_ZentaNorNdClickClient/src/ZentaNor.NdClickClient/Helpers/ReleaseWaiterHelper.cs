/*
 * Holds one boolean release flag, initially false, which ReleaseWaiter sets, ResetReleaseWaiter
 * clears and WaiterShouldBeReleased reports; Waiter clears it around each wait.
 */
using ZentaNor.NdClick.Contracts.Interfaces;

namespace ZentaNor.NdClickClient.Helpers
{
    public class ReleaseWaiterHelper : IReleaseWaiterHelper
    {
        private bool ReleaseWaiterMethod { get; set; }

        public bool WaiterShouldBeReleased()
        {
            return ReleaseWaiterMethod;
        }

        public void ReleaseWaiter()
        {
            this.ReleaseWaiterMethod = true;
        }

        public void ResetReleaseWaiter()
        {
            this.ReleaseWaiterMethod = false;
        }
    }
}
