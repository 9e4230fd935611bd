/*
 * Reports a delete error with message, details and conflict type strings.
 */
namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class DeleteResponse
    {
        public string Error { get; set; }
        public string Message { get; set; }
        public string Details { get; set; }
        public string ConflictType { get; set; }
    }
}
