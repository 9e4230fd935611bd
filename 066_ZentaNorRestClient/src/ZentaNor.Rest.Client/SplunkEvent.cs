/*
 * Models one event record for JSON serialization, where the data contract attributes set the key
 * names and required flags, and the extension dictionary carries any extra keys.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System;

namespace ZentaNor.Rest.Client
{
    [DataContract]
    public class SplunkEvent
    {
        [DataMember( Name = "caller", IsRequired = true )]
        public string Caller { get; } = "valsaLia";

        [DataMember( Name = "severity", IsRequired = true )]
        public string Severity { get; set; } = "Information";

        /// <summary>
        /// Event Time in Greenwich Mean Time
        /// </summary>
        [DataMember( Name = "timeStamp", IsRequired = true )]
        public DateTimeOffset DateTime { get; set; } = DateTimeOffset.UtcNow;

        /// <summary>
        /// With no Name given, the key is "Cabinet".
        /// </summary>
        [DataMember( IsRequired = true )]
        public string Cabinet { get; set; }

        /// <summary>
        /// A null Message is left out of the output.
        /// </summary>
        [DataMember( IsRequired = false, EmitDefaultValue = false )]
        public string Message { get; set; }

        [JsonExtensionData]
        public IDictionary< string, object > AdditionalData { get; } = new Dictionary< string, object >();
    }
}
