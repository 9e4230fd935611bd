using System;
using ZentaNor.DocumentImport.Contracts.Enumerations;
using ZentaNor.DocumentImport.DAL.Models.Enumerations;

namespace ZentaNor.DocumentImport.Extensions
{
    public static class ImportSessionItemStateExtensions
    {
        public static ImportEntryState ToImportEntryState(this ImportSessionItemState state)
        {
            switch (state)
            {
                case ImportSessionItemState.NotStarted:
                    return ImportEntryState.NotStarted;
                case ImportSessionItemState.InProgress:
                    return ImportEntryState.NotStartedButPartFailed;
                case ImportSessionItemState.Failed:
                    return ImportEntryState.Failed;
                case ImportSessionItemState.Skipped:
                    return ImportEntryState.Skipped;
                case ImportSessionItemState.Finished:
                    return ImportEntryState.Finished;
                case ImportSessionItemState.Details:
                    return ImportEntryState.Stopped;
                default:
                    throw new ArgumentOutOfRangeException(nameof(state), state, null);
            }
        }

        public static bool IsCompleted(this ImportSessionItemState state)
        {
            return state == ImportSessionItemState.Finished || state == ImportSessionItemState.Details ||
                   state == ImportSessionItemState.Skipped || state == ImportSessionItemState.Failed;
        }
    }
}
