/*
 * Holds two strings, View and Download. No names are set, so both travel under their property
 * names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    [DataContract]
    public class SecuredLinkModel
    {
        [DataMember]
        public string View { get; set; }

        [DataMember]
        public string Download { get; set; }
    }
}
