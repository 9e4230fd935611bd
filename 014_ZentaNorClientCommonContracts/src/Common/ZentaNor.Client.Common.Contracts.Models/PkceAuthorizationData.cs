using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models
{
	/// <summary>
	/// Under PKCE the code verifier must be sent together with the authorization code when the code
	/// is redeemed.
	/// </summary>
	[DataContract]
	public class PkceAuthorizationData
	{
		/// <summary>
		/// Code verifier
		/// </summary>
		[DataMember]
		public string CodeVerifier { get; set; }

		/// <summary>
		/// Authorization code
		/// </summary>
		[DataMember]
		public string AuthorizationCode { get; set; }
	}
}
