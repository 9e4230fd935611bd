using System.Runtime.Serialization;namespace ZentaNor.Rest.Contracts.Models.V2{[DataContract]public class NdThreadConfiguration{[DataMember]public string Url{get;set;}}}
