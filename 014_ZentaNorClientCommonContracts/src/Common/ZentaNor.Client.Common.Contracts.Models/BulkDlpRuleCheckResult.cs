/*
 * Sorts per-document DLP check results into a passed list and a failed list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models
{
	[DataContract]
	public class BulkDlpRuleCheckResult
	{
		/// <summary>
		/// Both lists start empty rather than null, so a caller can add to or count them straight
		/// away.
		/// </summary>
		public BulkDlpRuleCheckResult()
		{
			PassedDocuments = new List<DlpRuleCheckResult>();
			FailedDocuments = new List<DlpRuleCheckResult>();
		}

		[DataMember]
		public List<DlpRuleCheckResult> PassedDocuments { get; set; }

		[DataMember]
		public List<DlpRuleCheckResult> FailedDocuments { get; set; }
	}
}
