namespace ZentaNor.Rest.Contracts.Models.V2{public class SourceInformation{public string Name{get;set;}public string Id{get;set;}}}
