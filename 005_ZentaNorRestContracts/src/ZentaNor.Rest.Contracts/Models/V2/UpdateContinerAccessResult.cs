using System.Collections.Generic;namespace ZentaNor.Rest.Contracts.Models.V2{public class UpdateContinerAccessResult{public List<ErrorModel>Errors{get;set;}}}
