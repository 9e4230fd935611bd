/*
 * Holds a synchronization filter and decides whether a change to its flex store settings alters
 * which versions are kept. Default is a shared starting instance. IsFlexStoreFilteringChanged
 * compares only the settings the current FlexStoreLocation uses. SameStores compares custom store
 * lists as name lists, ignoring order and case.
 */
using System;
using System.Linq;
using ZentaNor.LDService.Common.Enums;

namespace ZentaNor.LDService.Common.Models
{
    /// <summary>
    /// Which documents, versions and contents of a cabinet are synchronized (global or per cabinet).
    /// </summary>
    public class FilterModel
    {
        /// <summary>
        /// One shared mutable instance: changing its properties changes it for every user of
        /// Default.
        /// </summary>
        public static FilterModel Default { get; } = new FilterModel
        {
            IncludeDocumentContent = true,
            IncludeEmailContent = true,
            DocumentVersioning = Versioning.OfficialOnly,
            EmailVersioning = Versioning.OfficialOnly,
            FlexStoreLocation = FlexStoreLocationOptions.All,
            IncludeFlexStoreType = FlexStoreOptions.All,
            ExcludeFlexStoreType = FlexStoreOptions.All,
            IncludeAttachmentContent = true,
            IncludeDocumentLocations = true
        };

        public bool IncludeDocumentContent { get; set; }

        public bool IncludeEmailContent { get; set; }

        public Versioning DocumentVersioning { get; set; }

        public Versioning EmailVersioning { get; set; }

        public bool DoNotSyncOlder { get; set; }

        public DateTime? FilteringDateUtc { get; set; }

        public FlexStoreLocationOptions FlexStoreLocation { get; set; }

        public FlexStoreOptions IncludeFlexStoreType { get; set; }

        public string[] IncludeCustomFlexStores { get; set; }

        public FlexStoreOptions ExcludeFlexStoreType { get; set; }

        public string[] ExcludeCustomFlexStores { get; set; }

        public bool IncludeAttachmentContent { get; set; }

        public bool IncludeDocumentLocations { get; set; }

        /// <summary>
        /// True when the versions that the new filter keeps from ndFlexStores differ from the old one's: their content is then deleted.
        /// </summary>
        public bool IsFlexStoreFilteringChanged(FilterModel previous)
        {
            // With no previous filter, or with a different location mode, the filtering always
            // counts as changed.
            if (previous == null || FlexStoreLocation != previous.FlexStoreLocation)
            {
                return true;
            }

            // Only the active mode's settings matter. In Exclude mode the include settings are
            // ignored, and the reverse. Any other location, such as All, counts as unchanged once
            // the modes are equal.
            switch (FlexStoreLocation)
            {
                case FlexStoreLocationOptions.Exclude:
                    // Custom lists are compared only when the type is Custom. For example, Custom
                    // with B and a against Custom with A and b counts as unchanged.
                    return ExcludeFlexStoreType != previous.ExcludeFlexStoreType ||
                           (ExcludeFlexStoreType == FlexStoreOptions.Custom && !SameStores(ExcludeCustomFlexStores, previous.ExcludeCustomFlexStores));
                case FlexStoreLocationOptions.Include:
                    return IncludeFlexStoreType != previous.IncludeFlexStoreType ||
                           (IncludeFlexStoreType == FlexStoreOptions.Custom && !SameStores(IncludeCustomFlexStores, previous.IncludeCustomFlexStores));
                default:
                    return false;
            }
        }

        private static bool SameStores(string[] stores, string[] otherStores)
        {
            // Null lists count as empty, and both lists are sorted before a case-insensitive
            // pairwise comparison. Counts still matter: a name listed twice differs from the same
            // name listed once.
            return (stores ?? new string[0]).OrderBy(s => s).SequenceEqual((otherStores ?? new string[0]).OrderBy(s => s), StringComparer.OrdinalIgnoreCase);
        }
    }
}
