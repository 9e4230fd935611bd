/*
 * Describes an installer package by id, version and URL, serialized under a fixed data contract
 * namespace with lowercase member names.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models
{
	[DataContract(Namespace = "http://schemas.datacontract.org/2004/07/ZentaNor.Rest.Client.DTO")]
	public class InstallerPackageInfo
	{
		[DataMember(Name = "id")]
		public string Id { get; set; }

		[DataMember(Name = "version")]
		public string Version { get; set; }

		[DataMember(Name = "url")]
		public string Url { get; set; }
	}
}
