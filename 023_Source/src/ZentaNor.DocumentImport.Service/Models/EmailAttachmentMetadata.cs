/*
 * Data contract for one email attachment; only its name is serialized, under the key "name".
 */
using System.Runtime.Serialization;

using Newtonsoft.Json;

namespace ZentaNor.DocumentImport.Models
{
    [DataContract]
    internal class EmailAttachmentMetadata
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }
    }
}
