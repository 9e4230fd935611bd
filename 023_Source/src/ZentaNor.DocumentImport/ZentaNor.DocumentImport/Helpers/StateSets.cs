namespace ZentaNor.DocumentImport.Helpers
{
    using ZentaNor.DocumentImport.Contracts.Models;
    using ZentaNor.DocumentImport.DAL.Models.Enumerations;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Definition of standard state sets of import session items.
    /// </summary>
    public static class StateSets
    {
        /// <summary>
        /// The import session entry states which indicate that import finalized.
        /// </summary>
        public static ReadOnlyCollection<ImportEntryState> ImportEntryFinalStates { get; } =
            new ReadOnlyCollection<ImportEntryState>(
                new[]
                {
                    ImportEntryState.Completed,
                    ImportEntryState.Failed,
                    ImportEntryState.InvalidItem,
                    ImportEntryState.Canceled,
                });

        /// <summary>
        /// The import session entry states which indicate that import failure can be retried.
        /// </summary>
        public static ReadOnlyCollection<ImportEntryState> ImportRetriableStates { get; } =
            new ReadOnlyCollection<ImportEntryState>(
                new[]
                {
                    ImportEntryState.Failed
                });
    }
}
