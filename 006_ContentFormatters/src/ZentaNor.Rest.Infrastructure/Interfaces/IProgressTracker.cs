/*
 * Contract that gives the delegating handlers tracking one envelope version's transfer, and
 * disposes them afterwards.
 */
using System.Collections.Generic;
using System.Net.Http;

namespace ZentaNor.Rest.Infrastructure.Interfaces
{
    public interface IProgressTracker
    {
        DelegatingHandler[] GetHandlers(string envelopeId, int versionNumber);

        void DisposeHandlers(IEnumerable<DelegatingHandler> progressHandlers);
    }
}
