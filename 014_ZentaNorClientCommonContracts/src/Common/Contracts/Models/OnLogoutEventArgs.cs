/*
 * Event arguments for a logout that carry a client id, client secret and host to handlers.
 */
using System;

namespace ZentaNor.Client.Common.Contracts.Models
{
    public class OnLogoutEventArgs : EventArgs
    {
        public OnLogoutEventArgs()
        {
        }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string Host { get; set; }
    }
}
