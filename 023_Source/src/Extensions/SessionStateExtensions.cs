using System;
using ZentaNor.DocumentImport.Contracts.Enumerations;
using ZentaNor.DocumentImport.DAL.Models.Enumerations;

namespace ZentaNor.DocumentImport.Extensions
{
    public static class SessionStateExtensions
    {
        public static ImportSessionState ToImportSessionState(this SessionState state)
        {
            switch (state)
            {
                case SessionState.New:
                    return ImportSessionState.New;
                case SessionState.Scanning:
                    return ImportSessionState.Scanning;
                case SessionState.QueuedForUpload:
                    return ImportSessionState.QueuedForUpload;
                case SessionState.UploadingInProgress:
                case SessionState.UploadingFailed:
                    return ImportSessionState.UploadingInProgress;
                case SessionState.UploadingFinished:
                    return ImportSessionState.UploadingFinished;
                default:
                    throw new ArgumentOutOfRangeException(nameof(state), state, null);
            }
        }
    }
}
