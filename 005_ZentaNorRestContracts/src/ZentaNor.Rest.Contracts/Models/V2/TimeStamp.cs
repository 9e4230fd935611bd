using System;namespace ZentaNor.Rest.Contracts.Models.V2{public class TimeStamp{public string By{get;set;}public DateTime UtcTimeStamp{get;set;}public string Description{get;set;}}}
