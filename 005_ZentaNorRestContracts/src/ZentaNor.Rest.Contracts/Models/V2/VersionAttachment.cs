namespace ZentaNor.Rest.Contracts.Models.V2{public class VersionAttachment:DocumentAttachment{public string CreatedBy{get;set;}}}
