/*
 * The page model for the global storage location, read once from the settings service at
 * construction. Cabinets with an empty location of their own use it.
 */
using ZentaNor.LDService.Dashboard.Services;

namespace ZentaNor.LDService.Dashboard.Models
{
    public class StorageLocationPageModel : BasePageModel
    {
        public StorageLocationPageModel(ISettingsService settingsService, IStorageService storageService)
           : base(storageService)
        {
            StorageLocation = settingsService.GetStorageLocation();
        }

        public string StorageLocation { get; }
    }
}
