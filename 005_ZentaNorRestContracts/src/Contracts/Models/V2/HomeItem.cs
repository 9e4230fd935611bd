/*
 * A home item by environment id; BadSince is held as a string.
 */
namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class HomeItem
    {
        public string EnvId { get; set; }
        public string BadSince { get; set; }
    }
}
