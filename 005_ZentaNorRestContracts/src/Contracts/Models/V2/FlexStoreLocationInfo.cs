/*
 * Describes a storage location by id, name and type, with regional and index-exclusion flags.
 */
namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class FlexStoreLocationInfo
    {
        public string LocationId { get; set; }
        public string LocationName { get; set; }
        public string StorageType { get; set; }
        public bool IsRegional { get; set; }
        public bool ExcludeFromIndex { get; set; }
    }
}
