/*
 * Logs each document removal result, and the end of a session by its id.
 */
using System;
using ZentaNor.DocumentImport.Models;

namespace ZentaNor.DocumentImport.Interfaces
{
    internal interface IMaintenanceLogger
    {
        void Log(DocumentRemovalResult message);

        void LogSessionFinished(Guid sessionId);
    }
}
