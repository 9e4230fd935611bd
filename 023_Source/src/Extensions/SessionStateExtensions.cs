/*
 * Maps a stored session state onto the contract session state that callers see. Two stored states
 * share one contract value, so this mapping can't be reversed.
 */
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
                    return ImportSessionState.ReadyToUpload;
                case SessionState.ImportInProgress:
                    return ImportSessionState.Uploading;
                case SessionState.Canceling:
                    return ImportSessionState.Canceling;
                case SessionState.UploadFinished:
                // Callers can't tell a finished upload from a cancellation here. Only Done
                // surfaces as Completed.
                case SessionState.Canceled:
                    return ImportSessionState.Finalizing;
                case SessionState.Done:
                    return ImportSessionState.Completed;
                default:
                    throw new ArgumentOutOfRangeException(nameof(state), state, null);
            }
        }
    }
}
