/*
 * Base class for the dispose pattern. Dispose runs the subclass cleanup with disposing true, then
 * suppresses finalization.
 */
using System;

namespace ZentaNor.LDService.Common
{
    public abstract class Disposable : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected abstract void Dispose(bool disposing);
    }
}
