/*
 * Logout message that assigns an optional client id to the inherited ClientId and adds a host
 * name. Its reset-offline-state flag starts true.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    public class LogoutMessage : LoginMessageBase
    {
        public LogoutMessage(string clientId = null)
        {
            ClientId = clientId;
            ResetAddInsOfflineState = true;
        }

        public bool ResetAddInsOfflineState { get; set; }

        public string HostName { get; set; }
    }
}
