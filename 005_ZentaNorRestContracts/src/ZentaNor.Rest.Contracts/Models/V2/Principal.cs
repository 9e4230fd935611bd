namespace ZentaNor.Rest.Contracts.Models.V2{public class Principal{public string Guid{get;set;}public string Name{get;set;}}}
