/*
 * Asks whether a DLP rule permits an action on an object given by type and reference; the result
 * type carries a matching RequestId.
 */
using System;
using ZentaNor.Rest.Contracts.Enums.V2;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class DlpRuleCheckRequest
    {
        public Guid DlpRuleId { get; set; }

        public ObjectType ObjectType { get; set; }

        public string ObjectReference { get; set; }

        public string Comment { get; set; }

        public Guid RequestId { get; set; }

        public int SchemaVersion { get; set; }
    }
}
