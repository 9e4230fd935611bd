namespace ZentaNor.Rest.Contracts.Models.V2{public class Synchronization{public long DocModNum{get;set;}public long NameModNum{get;set;}}}
