using System;
using ZentaNor.DocumentImport.Contracts.Enumerations;
using ZentaNor.DocumentImport.DAL.Models.Enumerations;

namespace ZentaNor.DocumentImport.Extensions
{
    public static class ImportEntryStateExtensions
    {
        public static ImportSessionItemState ToImportSessionItemState(this ImportEntryState entryState)
        {
            switch (entryState)
            {
                case ImportEntryState.NotStarted:
                    return ImportSessionItemState.NotStarted;
                case ImportEntryState.NotStartedButPartFailed:
                case ImportEntryState.Paused:
                case ImportEntryState.FinishedButPartFailed:
                    return ImportSessionItemState.InProgress;
                case ImportEntryState.Failed:
                    return ImportSessionItemState.Failed;
                case ImportEntryState.Skipped:
                    return ImportSessionItemState.Skipped;
                case ImportEntryState.Finished:
                    return ImportSessionItemState.Finished;
                case ImportEntryState.Stopped:
                    return ImportSessionItemState.Details;
                default:
                    throw new ArgumentOutOfRangeException(nameof(entryState), entryState, null);
            }
        }

        public static bool ShouldOverride(this ImportEntryState state)
        {
            return state != ImportEntryState.Skipped
                   && state != ImportEntryState.Finished
                   && state != ImportEntryState.Failed;
        }
    }
}
