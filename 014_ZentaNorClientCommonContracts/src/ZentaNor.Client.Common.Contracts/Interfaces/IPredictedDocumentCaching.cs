/*
 * Controls predicted-document caching: an enabled flag, start and stop, and a synchronization
 * start with a flag that marks it as automatic.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IPredictedDocumentCaching
    {
        bool IsPredictedDocumentCachingEnabled { get; }

        void Start();
        void StartSynchronization(bool isAutoSynchronization);
        void Stop();
    }
}
