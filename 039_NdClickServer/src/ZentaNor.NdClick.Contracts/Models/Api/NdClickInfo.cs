/*
 * Holds the ndClick version string in one settable property.
 */
namespace ZentaNor.NdClick.Contracts.Models.Api
{
    public class NdClickInfo
    {
        public string NdClickVersion { get; set; }
    }
}
