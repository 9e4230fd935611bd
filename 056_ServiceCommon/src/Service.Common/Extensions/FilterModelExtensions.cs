using ZentaNor.LDService.Common.Models;

namespace ZentaNor.LDService.Common.Extensions
{
    public static class FilterModelExtensions
    {
        /// <summary>
        /// Takes the settings the filtering page shows from the candidate; what it does not show (attachment content and
        /// document locations) stays as it is.
        /// </summary>
        public static void UpdateFromCandidateFilter(this FilterModel filter, FilterModel candidate)
        {
            filter.IncludeDocumentContent = candidate.IncludeDocumentContent;
            filter.IncludeEmailContent = candidate.IncludeEmailContent;
            filter.DocumentVersioning = candidate.DocumentVersioning;
            filter.EmailVersioning = candidate.EmailVersioning;
            filter.DoNotSyncOlder = candidate.DoNotSyncOlder;
            filter.FilteringDateUtc = candidate.FilteringDateUtc;
            filter.FlexStoreLocation = candidate.FlexStoreLocation;
            filter.IncludeFlexStoreType = candidate.IncludeFlexStoreType;
            filter.IncludeCustomFlexStores = candidate.IncludeCustomFlexStores;
            filter.ExcludeFlexStoreType = candidate.ExcludeFlexStoreType;
            filter.ExcludeCustomFlexStores = candidate.ExcludeCustomFlexStores;
        }
    }
}
