/*
 * Converts contract entry states back to stored item states, and decides whether a state may be
 * overridden. Three contract states collapse into New, so this is not the inverse of
 * ToImportEntryState: Retry becomes New, which maps back as Pending.
 */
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
                // Undefined and Retry have no stored counterpart, so they are stored as New, the
                // same as Pending.
                case ImportEntryState.Undefined:
                case ImportEntryState.Pending:
                case ImportEntryState.Retry:
                    return ImportSessionItemState.New;
                case ImportEntryState.StartedUpload:
                    return ImportSessionItemState.Uploading;
                case ImportEntryState.Failed:
                    return ImportSessionItemState.Failed;
                case ImportEntryState.InvalidItem:
                    return ImportSessionItemState.InvalidItem;
                case ImportEntryState.Completed:
                    return ImportSessionItemState.Uploaded;
                case ImportEntryState.Canceled:
                    return ImportSessionItemState.Canceled;
                default:
                    throw new ArgumentOutOfRangeException(nameof(entryState), entryState, null);
            }
        }

        public static bool ShouldOverride(this ImportEntryState state)
        {
            // Returns false only for InvalidItem, Completed and Failed. Every other state returns
            // true, including Canceled, Pending and StartedUpload.
            return state != ImportEntryState.InvalidItem
                   && state != ImportEntryState.Completed
                   && state != ImportEntryState.Failed;
        }
    }
}
