/*
 * State checks on an import entry: whether it has an envelope, has finished, may be imported, or
 * is an email. Each check throws on a null entity.
 */
using System;
using EnsureThat;
using ZentaNor.DocumentImport.DAL.Models;
using ZentaNor.DocumentImport.Helpers;

namespace ZentaNor.DocumentImport.Extensions
{
    internal static class FileSystemEntryEntityExtensions
    {
        public static bool HasEnvelope(this FileSystemEntryEntity entity)
        {
            Ensure.Any.IsNotNull(entity, nameof(entity));
            return !String.IsNullOrEmpty(entity.EnvelopeId);
        }

        public static bool IsImportCompleted(this FileSystemEntryEntity entity)
        {
            Ensure.Any.IsNotNull(entity, nameof(entity));
            // Finished means the entry's state is in the shared set of final import states.
            return StateSets.ImportEntryFinalStates.Contains(entity.State);
        }

        public static bool CanImport(this FileSystemEntryEntity entity)
        {
            Ensure.Any.IsNotNull(entity, nameof(entity));
            // && binds tighter than ||. An unfinished entry can always import. A finished one can
            // import only if a manual retry is rescheduled and its state is retriable.
            return !entity.IsImportCompleted() || entity.ManualRetryInfo.RescheduleManualRetry && StateSets.ImportRetriableStates.Contains(entity.State);
        }

        public static bool HasEmailExtension(this FileSystemEntryEntity entity)
        {
            Ensure.Any.IsNotNull(entity, nameof(entity));
            // Matches only a dotless extension, ignoring case, so "MSG" matches and ".msg" does
            // not.
            return entity.Extension.Equals("msg", StringComparison.OrdinalIgnoreCase) ||
                   entity.Extension.Equals("eml", StringComparison.OrdinalIgnoreCase);
        }
    }
}
