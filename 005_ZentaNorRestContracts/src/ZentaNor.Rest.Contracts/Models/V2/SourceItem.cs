namespace ZentaNor.Rest.Contracts.Models.V2{public class SourceItem{public string Id{get;set;}public int Version{get;set;}public string NewDocumentName{get;set;}}}
