/*
 * Ties a classification reference to the resolved classification, where it was resolved from, and
 * a comment.
 */
using ZentaNor.Rest.Contracts.Enums.V2;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class DataClassificationInfo
    {
        public DataClassificationReference DataClassificationReference { get; set; }

        public DataClassification DataClassification { get; set; }

        public ResolutionSource ResolutionSource { get; set; }

        public string Comment { get; set; }

        public int SchemaVersion { get; set; }
    }
}
