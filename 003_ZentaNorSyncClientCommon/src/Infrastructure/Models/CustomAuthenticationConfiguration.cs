/*
 * Extends the authentication configuration with client options, marked as a data member so data
 * contract serialization includes them.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Models
{
  using System.Runtime.Serialization;
  using ZentaNor.Authorization.PKCE.Models.PkceRequestModels;
  using ZentaNor.Client.Common.Contracts.Models;

  [DataContract]
  public class CustomAuthenticationConfiguration : AuthenticationConfiguration
  {
    [DataMember]
    public ClientOptions ClientOptions { get; set; }
  }
}
