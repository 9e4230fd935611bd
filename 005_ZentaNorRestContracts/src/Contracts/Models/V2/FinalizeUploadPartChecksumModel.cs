/*
 * Checksum string for one numbered part of an upload.
 */
namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class FinalizeUploadPartChecksumModel
    {
        public int PartNum { get; set; }
        public string Checksum { get; set; }
    }
}
