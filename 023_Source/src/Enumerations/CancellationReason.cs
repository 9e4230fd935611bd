/*
 * Two kinds of cancellation: implicit or explicit.
 */
namespace ZentaNor.DocumentImport.Enumerations
{
    public enum CancellationReason
    {
        Implicit,
        Explicit
    }
}
