namespace ZentaNor.Rest.Contracts.Models.V2{public class PredictedDocumentsResponse:ListViewResponse{public string NextSyncDate{get;set;}}}
