/*
 * Adds a check-and-reset that lets one caller claim a set ManualResetEventSlim.
 */
using System.Threading;

namespace ZentaNor.Decorators.Extensions
{
    public static class ManualResetEventSlimExtensions
    {
        public static bool ResetIfSet(this ManualResetEventSlim eventSlim)
        {
            // The lock makes the read and the Reset one step among all callers of this method.
            lock (eventSlim)
            {
                var hasSignal = eventSlim.IsSet;
                if (hasSignal)
                {
                    eventSlim.Reset();
                }
                return hasSignal;
            }
        }
    }
}
