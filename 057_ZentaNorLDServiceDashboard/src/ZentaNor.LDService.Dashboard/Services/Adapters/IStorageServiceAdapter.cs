/*
 * Extends the storage service contract so that adding, removing and updating a cabinet also take a
 * non-blank userName. The cabinet settings parameters are the same as in IStorageService.
 */
namespace ZentaNor.LDService.Dashboard.Services.Adapters
{
    #region Usings

    using ZentaNor.LDService.Common.Annotations;
    using ZentaNor.LDService.Common.Models;

    #endregion

    public interface IStorageServiceAdapter : IStorageService
    {
        /// <summary>
        /// storageLocation is the only string left unannotated. customFilter is marked NotNull even
        /// when useGlobalFilters is true.
        /// </summary>
        void AddCabinet(int credentialId, [NotNullOrWhiteSpace] string cabinetId, bool useGlobalStorageLocation,
            string storageLocation, bool useGlobalFilters, [NotNull] FilterModel customFilter,
            [NotNullOrWhiteSpace] string userName);

        /// <summary>
        /// Keeps the string return type of the base RemoveCabinet.
        /// </summary>
        string RemoveCabinet([NotNullOrWhiteSpace] string cabinetId, bool deleteContent,
            [NotNullOrWhiteSpace] string userName);

        void UpdateCabinet([NotNullOrWhiteSpace] string cabinetId, bool useGlobalStorageLocation,
            string storageLocation, bool useGlobalFilters, [NotNull] FilterModel customFilter,
            [NotNullOrWhiteSpace] string userName);
    }
}
