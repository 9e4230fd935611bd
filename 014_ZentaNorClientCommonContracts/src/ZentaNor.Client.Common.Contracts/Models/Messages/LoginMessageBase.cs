/*
 * Holds a client ID; IsRenviDexMessage returns true when that ID is null or empty.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    public class LoginMessageBase
    {
        public string ClientId { get; set; }

        public bool IsRenviDexMessage()
        {
            return string.IsNullOrEmpty(ClientId);
        }
    }
}
