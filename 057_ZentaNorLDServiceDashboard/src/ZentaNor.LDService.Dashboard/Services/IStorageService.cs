/*
 * Lists cabinets and adds, removes or updates one by cabinetId. Each cabinet can use the global
 * storage location and filters or carry its own storageLocation and customFilter.
 */
namespace ZentaNor.LDService.Dashboard.Services
{
    #region Usings

    using System.Collections.Generic;

    using ZentaNor.LDService.Common.Models;
    using ZentaNor.LDService.Dashboard.Models;

    #endregion

    public interface IStorageService
    {
        IList<CabinetModel> GetCabinets();

        /// <summary>
        /// credentialId links the new cabinet to stored credentials. The two bool flags choose
        /// between the global values and the custom values passed after them.
        /// </summary>
        void AddCabinet(
            int credentialId,
            string cabinetId,
            bool useGlobalStorageLocation,
            string storageLocation,
            bool useGlobalFilters,
            FilterModel customFilter);

        /// <summary>
        /// deleteContent selects whether content is removed along with the cabinet; the method
        /// returns a string.
        /// </summary>
        string RemoveCabinet(string cabinetId, bool deleteContent);

        void UpdateCabinet(
            string cabinetId,
            bool useGlobalStorageLocation,
            string storageLocation,
            bool useGlobalFilters,
            FilterModel customFilter);
    }
}
