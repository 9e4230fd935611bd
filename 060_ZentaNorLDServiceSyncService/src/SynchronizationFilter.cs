/*
 * Decides, from a FilterModel, what a sync may take for a document's versions: whether metadata
 * may be stored, whether a version's content may be downloaded, and whether attachments and
 * locations are wanted. Content inclusion depends on the extension, where msg and eml count as
 * email, and on each kind's versioning rule. The flex-store location rule then admits or rejects a
 * version by its FlexStoreId. CanDownloadContent chains inclusion, an optional date cutoff and the
 * location rule, stopping at the first rejection.
 */
using System.Linq;
using System.Collections.Generic;
using EnsureThat;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Enums;
using ZentaNor.LDService.Common.Models;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.Rest.Client.DTO;

namespace ZentaNor.LDService.SyncService.Infrastructure
{
    public class SynchronizationFilter : ISynchronizationFilter
    {
        /// <summary>
        /// Matched case-insensitively against the version's Extension, so "MSG" also counts as
        /// email.
        /// </summary>
        public static readonly string[] EmailExtensions = {"msg", "eml"};
        
        public bool CanStoreMetadata([NotNull] FilterModel filter, [NotNull] List<NdVersionInformation> versions)
        {
            Ensure.Any.IsNotNull(filter, nameof(filter));
            Ensure.Any.IsNotNull(versions, nameof(versions));

            if (filter.FlexStoreLocation == FlexStoreLocationOptions.AllStores)
            {
                return true;
            }

            // If any version passes the content filter, only those versions are tested against the
            // location rule; if none pass, every version is tested. Example: A is excluded by
            // content and not on a flex store, and B is included but on an excluded store. The
            // filtered list is [B], B fails, and the result is false even though A alone would
            // pass.
            var filteredVersions = versions
                .Where(version => IsContentIncluded(filter, version))
                .ToList();

            return filteredVersions.Any()
                ? filteredVersions.Any(version => CanSyncFromFlexStoreLocation(filter, version.FlexStoreId))
                : versions.Any(version => CanSyncFromFlexStoreLocation(filter, version.FlexStoreId));
        }

        public bool CanSyncFromFlexStoreLocation([NotNull] FilterModel filter, [CanBeNull] string flexStoreId)
        {
            Ensure.Any.IsNotNull(filter, nameof(filter));

            if (filter.FlexStoreLocation == FlexStoreLocationOptions.AllStores)
            {
                return true;
            }

            // A null, empty or whitespace id means the version is not on any flex store.
            var notOnFlexStore = string.IsNullOrWhiteSpace(flexStoreId);

            // In exclude mode, versions not on a flex store pass, every stored version fails when
            // all stores are excluded, and otherwise a version passes unless its store is listed.
            if (filter.FlexStoreLocation == FlexStoreLocationOptions.ExcludeStores)
            {
                if (notOnFlexStore)
                {
                    return true;
                }

                if (filter.ExcludeFlexStoreType == FlexStoreOptions.AllStores)
                {
                    return false;
                }

                return !filter.ExcludeCustomFlexStores.Contains(flexStoreId);
            }

            // Any other location mode is treated as include mode: versions not on a flex store
            // fail, and stored versions pass when all stores are included or their store is
            // listed.
            if (notOnFlexStore)
            {
                return false;
            }

            return filter.IncludeFlexStoreType == FlexStoreOptions.AllStores ||
                   filter.IncludeCustomFlexStores.Contains(flexStoreId);
        }

        public bool CanDownloadContent([NotNull] FilterModel filter, [NotNull] NdVersionInformation versionInfo)
        {
            Ensure.Any.IsNotNull(filter, nameof(filter));
            Ensure.Any.IsNotNull(versionInfo, nameof(versionInfo));

            if (!IsContentIncluded(filter, versionInfo))
            {
                return false;
            }

            // The date cutoff applies only when DoNotSyncOlder is set.
            if (filter.DoNotSyncOlder && !CanDownloadContentDueDateRule(filter, versionInfo))
            {
                return false;
            }

            if (!CanSyncFromFlexStoreLocation(filter, versionInfo.FlexStoreId))
            {
                return false;
            }

            return true;
        }

        public bool ShouldSynchronizeAttachments([NotNull] FilterModel filter)
        {
            Ensure.Any.IsNotNull(filter, nameof(filter));

            return filter.IncludeAttachmentContent;
        }
        
        public bool ShouldSynchronizeLocations([NotNull] FilterModel filter)
        {
            Ensure.Any.IsNotNull(filter, nameof(filter));

            return filter.IncludeDocumentLocations;
        }

        private static bool IsContentIncluded(FilterModel filter, NdVersionInformation versionInfo)
        {
            // With both content kinds disabled, no version is included, whatever its extension.
            if (!filter.IncludeDocumentContent && !filter.IncludeEmailContent)
            {
                return false;
            }

            if (EmailExtensions.Contains(versionInfo.Extension, System.StringComparer.OrdinalIgnoreCase))
            {
                return filter.IncludeEmailContent
                       && CheckVersioning(filter.EmailVersioning, versionInfo.IsOfficial);
            }

            return filter.IncludeDocumentContent
                   && CheckVersioning(filter.DocumentVersioning, versionInfo.IsOfficial);
        }

        private static bool CanDownloadContentDueDateRule(FilterModel filter, NdVersionInformation versionInfo)
        {
            // A null cutoff admits everything. Otherwise the comparison is strict, so a version
            // modified exactly at FilteringDateUtc is rejected.
            return filter.FilteringDateUtc == null ||
                   versionInfo.Modified > filter.FilteringDateUtc.GetValueOrDefault();
        }

        /// <summary>
        /// All admits every version and OfficialOnly admits only official ones; any other
        /// Versioning value admits none.
        /// </summary>
        private static bool CheckVersioning(Versioning versioning, bool isOfficial) =>
            versioning == Versioning.All || (versioning == Versioning.OfficialOnly && isOfficial);
    }
}
