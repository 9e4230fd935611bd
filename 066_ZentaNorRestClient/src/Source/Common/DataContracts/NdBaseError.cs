/*
 * Base error contract holding one error string; the KnownType attributes let NdError and
 * NdValidationError deserialize where this type is declared.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO {

    [DataContract]
    [KnownType(typeof(NdError))]
    [KnownType(typeof(NdValidationError))]
    public class NdBaseError {

        [DataMember(Name = "error")]
        public string Error { get; set; }
    }
}
