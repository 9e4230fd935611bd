/*
 * Translates a stored per-item state into the contract entry state, and tells whether an item is
 * in an end state. Every item state has a contract counterpart.
 */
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
                case ImportSessionItemState.New:
                    return ImportEntryState.Pending;
                case ImportSessionItemState.Uploading:
                    return ImportEntryState.StartedUpload;
                case ImportSessionItemState.Failed:
                    return ImportEntryState.Failed;
                case ImportSessionItemState.InvalidItem:
                    return ImportEntryState.InvalidItem;
                case ImportSessionItemState.Uploaded:
                    return ImportEntryState.Completed;
                case ImportSessionItemState.Canceled:
                    return ImportEntryState.Canceled;
                default:
                    // A new enum member without a case here throws at runtime instead of mapping
                    // to a wrong state.
                    throw new ArgumentOutOfRangeException(nameof(state), state, null);
            }
        }

        public static bool IsCompleted(this ImportSessionItemState state)
        {
            // Failed and InvalidItem count as completed, as do Uploaded and Canceled, so completed
            // here covers failure outcomes as well as success.
            return state == ImportSessionItemState.Uploaded || state == ImportSessionItemState.Canceled ||
                   state == ImportSessionItemState.InvalidItem || state == ImportSessionItemState.Failed;
        }
    }
}
