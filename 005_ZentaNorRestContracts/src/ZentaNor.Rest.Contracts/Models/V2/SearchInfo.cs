namespace ZentaNor.Rest.Contracts.Models.V2{public class SearchInfo{public string SearchId{get;set;}}}
