/*
 * Implements ITaskHelper by blocking the calling thread with Thread.Sleep for the given
 * milliseconds.
 */
using System.Threading;

namespace ZentaNor.LDService.Common.Helpers
{
    public class TaskHelper : ITaskHelper
    {
        /// <inheritdoc />
        public void Delay(int millisecondsDelay)
        {
            Thread.Sleep(millisecondsDelay);
        }
    }
}
