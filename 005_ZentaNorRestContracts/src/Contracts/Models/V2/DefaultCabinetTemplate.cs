/*
 * Pairs a cabinet with a template, serialized as cabinet and template.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	[DataContract]
    public class DefaultCabinetTemplate
    {
        [DataMember(Name = "cabinet")]
        public string Cabinet { get; set; }

        [DataMember(Name = "template")]
        public string Template { get; set; }
    }
}
