using Newtonsoft.Json;namespace ZentaNor.Rest.Contracts.Models.V2{public class SearchListViewResponse:ListViewResponse{[JsonProperty("search")]public SearchInfo SearchInfo{get;set;}}}
