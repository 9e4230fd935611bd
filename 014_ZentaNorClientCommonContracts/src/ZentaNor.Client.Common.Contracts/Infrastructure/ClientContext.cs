/*
 * Holds a settable client id and secret, plus two constant key names for a third-party context id
 * and instance id.
 */
namespace ZentaNor.Client.Common.Contracts.Infrastructure
{
    public class ClientContext
    {
        public const string THIRD_PARTY_CONTEXT_ID = "3dPartyClientId";
        public const string THIRD_PARTY_INSTANCE_ID = "3dPartyInstanceId";
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
    }
}
