/*
 * Declares a disposable scheduler that can be started and stopped.
 */
using System;

namespace ZentaNor.Client.BusinessLogic.OpenDocuments
{
    public interface IOpenDocumentsScheduler : IDisposable
    {
        void Start();

        void Stop(bool waitForExplicitStart = false);
    }
}
