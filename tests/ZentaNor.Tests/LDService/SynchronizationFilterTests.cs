/*
 * Exercises SynchronizationFilter with hand-built FilterModel settings at three levels. Per
 * version, it checks whether content may be downloaded, given official status, extension,
 * FlexStore and modification date. Per document, it checks whether metadata may be stored, given
 * all its versions. Per FlexStore id, it checks whether syncing from that store is allowed.
 */
using System;
using System.Collections.Generic;
using Xunit;
using ZentaNor.LDService.Common.Enums;
using ZentaNor.LDService.Common.Models;
using ZentaNor.LDService.SyncService.Infrastructure;
using ZentaNor.Rest.Client.DTO;

namespace ZentaNor.Tests.LDService
{
    // Job E3: the filter that decides which documents, versions and contents of a cabinet are synchronized.
    public class SynchronizationFilterTests
    {
        private readonly SynchronizationFilter filter = new SynchronizationFilter();

        /// <summary>
        /// Builds a version modified at the start of the given year, so a year before the filter's
        /// cutoff year falls before its filtering date.
        /// </summary>
        private static NdVersionInformation Version(string extension, bool official, string flexStore = null, int year = 2024) =>
            new NdVersionInformation { Extension = extension, IsOfficial = official, FlexStoreId = flexStore, Modified = new DateTime(year, 1, 1) };

        [Fact]
        public void CabinetFilterKeepsOfficialDocumentsOffTheExcludedStoreAndAllEmailVersions()
        {
            var cabinetFilter = new FilterModel
            {
                IncludeDocumentContent = true,
                IncludeEmailContent = true,
                DocumentVersioning = Versioning.OfficialOnly,
                EmailVersioning = Versioning.AllVersions,
                FlexStoreLocation = FlexStoreLocationOptions.Exclude,
                ExcludeFlexStoreType = FlexStoreOptions.Custom,
                ExcludeCustomFlexStores = new[] { "FS-archive" },
                DoNotSyncOlder = true,
                FilteringDateUtc = new DateTime(2020, 1, 1)
            };

            // The extension picks the versioning rule: the docx versions fall under official-only,
            // so the unofficial one is refused, while the msg version passes under all-versions
            // although unofficial.
            Assert.True(filter.CanDownloadContent(cabinetFilter, Version("docx", official: true)));
            Assert.False(filter.CanDownloadContent(cabinetFilter, Version("docx", official: false)));
            Assert.True(filter.CanDownloadContent(cabinetFilter, Version("msg", official: false)));
            // With Exclude and a custom list, a version on a listed store is refused and one on
            // another store id passes.
            Assert.False(filter.CanDownloadContent(cabinetFilter, Version("docx", official: true, flexStore: "FS-archive")));
            Assert.True(filter.CanDownloadContent(cabinetFilter, Version("docx", official: true, flexStore: "FS-other")));
            // DoNotSyncOlder refuses a version modified before FilteringDateUtc even when it is
            // official.
            Assert.False(filter.CanDownloadContent(cabinetFilter, Version("docx", official: true, year: 2019)));

            // A document whose only kept content lies on the excluded store is not stored at all.
            Assert.False(filter.CanStoreMetadata(cabinetFilter, new List<NdVersionInformation> { Version("docx", true, "FS-archive"), Version("docx", false) }));
            // Here the second version is official and on no store, so the document keeps
            // downloadable content and its metadata is stored.
            Assert.True(filter.CanStoreMetadata(cabinetFilter, new List<NdVersionInformation> { Version("docx", true, "FS-archive"), Version("docx", true) }));
        }

        [Fact]
        public void IncludedStoresOnlyKeepContentOnThoseStores()
        {
            // Include with a custom list acts as an allow-list: the listed id passes, any other id
            // or a null store does not, while the default model allows any store.
            var storesFilter = new FilterModel
            {
                FlexStoreLocation = FlexStoreLocationOptions.Include,
                IncludeFlexStoreType = FlexStoreOptions.Custom,
                IncludeCustomFlexStores = new[] { "FS-one" }
            };

            Assert.True(filter.CanSyncFromFlexStoreLocation(storesFilter, "FS-one"));
            Assert.False(filter.CanSyncFromFlexStoreLocation(storesFilter, "FS-two"));
            Assert.False(filter.CanSyncFromFlexStoreLocation(storesFilter, null));
            Assert.True(filter.CanSyncFromFlexStoreLocation(FilterModel.Default, "FS-two"));
        }
    }
}
