namespace ZentaNor.Rest.Contracts.Models.V2{public class ShareSpacePrincipalData{public string Email{get;set;}public string Expiration{get;set;}}}
