/*
 * Records, for one document and optional version, the outcome of the DLP rule check and the MIP
 * check, along with the MIP policy name.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models
{
	[DataContract]
	public class DlpRuleCheckResult
	{
		[DataMember]
		public string DocumentId { get; set; }

		[DataMember]
		public int? VersionNumber { get; set; }

		[DataMember]
		public bool PassedDlpRuleCheck { get; set; }

		[DataMember]
		public bool PassedMipCheck { get; set; }

		[DataMember]
		public string MipPolicyName { get; set; }

		/// <summary>
		/// Computed from both checks and left out of serialization. A document passes only when
		/// both checks passed.
		/// </summary>
		[IgnoreDataMember]
		public bool HasPassed => PassedDlpRuleCheck && PassedMipCheck;
	}
}
