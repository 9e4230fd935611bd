namespace ZentaNor.Rest.Contracts.Models.V2{public class SearchCriteria{public string QueryString{get;set;}public bool DeletedItemsSearch{get;set;}public int CabinetsCount{get;set;}}}
