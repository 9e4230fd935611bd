/*
 * Contract that takes a condition for the read-only PDF open check.
 */
using System;

namespace ZentaNor.NdClick.Contracts.Interfaces
{
    public interface IWaiter
    {
        void ForCheckOpenReadOnlyPdfResult(Func<bool> condition);
    }
}
