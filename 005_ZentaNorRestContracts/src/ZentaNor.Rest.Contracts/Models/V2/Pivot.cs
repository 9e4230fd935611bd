using ZentaNor.Rest.Contracts.Enums.V2;namespace ZentaNor.Rest.Contracts.Models.V2{public class Pivot{public QueryField Parent{get;set;}public QueryField Child{get;set;}}}
