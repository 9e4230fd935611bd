/*
 * Base for login messages; a null or empty ClientId makes IsRenviDexMessage return true.
 */
namespace ZentaNor.Client.Common.Models.Messages
{
    public class LoginMessageBase
    {
        // only for extensibility side
        public string ClientId { get; set; }

        public bool IsRenviDexMessage()
        {
            return string.IsNullOrEmpty(ClientId);
        }
    }
}
