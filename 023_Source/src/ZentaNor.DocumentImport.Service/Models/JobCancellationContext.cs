/*
 * Merges several reason-tagged cancellation tokens into one linked token, so a job can watch a
 * single token and later ask which reason fired. Dispose releases the linked source.
 */
namespace ZentaNor.DocumentImport.Models
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    public sealed class JobCancellationContext : IDisposable
    {
        private readonly List<ReasonedCancellationToken> tokens;
        private readonly CancellationTokenSource combinedSource;

        public JobCancellationContext(List<ReasonedCancellationToken> tokens)
        {
            // The list is copied, so later changes to the caller's list do not affect
            // GetCancellationReason.
            this.tokens = tokens.ToList();
            this.combinedSource = CancellationTokenSource.CreateLinkedTokenSource(tokens.Select(tuple => tuple.Token).ToArray());
            this.Token = this.combinedSource.Token;
        }

        public CancellationToken Token { get; }

        public bool IsCancellationRequested => this.Token.IsCancellationRequested;

        public void Dispose()
        {
            this.combinedSource.Dispose();
        }

        public ZentaNor.DocumentImport.Enumerations.CancellationReason? GetCancellationReason()
        {
            // Scans from last to first, so if several tokens are cancelled the reason of the
            // latest one in the list is returned; null means none is cancelled.
            for (var i = this.tokens.Count - 1; i >= 0; i--)
            {
                if (this.tokens[i].Token.IsCancellationRequested)
                {
                    return this.tokens[i].Reason;
                }
            }

            return null;
        }
    }
}
