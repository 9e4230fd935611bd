/*
 * Pairs a cancellation token with the reason reported when that token is cancelled.
 */
namespace ZentaNor.DocumentImport.Models
{
    using System.Threading;

    using ZentaNor.DocumentImport.Enumerations;

    public class ReasonedCancellationToken
    {
        public CancellationReason Reason { get; set; }

        public CancellationToken Token { get; set; }
    }
}
