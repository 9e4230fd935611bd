using System.Collections.Generic;namespace ZentaNor.Rest.Contracts.Models.V2{public class NdSyncOptions{public bool IsNdSyncOnForAll{get;set;}public List<string>NdSyncAddresses{get;set;}}}
