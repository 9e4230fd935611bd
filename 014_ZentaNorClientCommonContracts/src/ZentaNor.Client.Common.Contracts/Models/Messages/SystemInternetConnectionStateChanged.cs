/*
 * Declares two messages. One reports offline mode on or off; the other reports internet
 * connectivity, tagged with a GUID.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    using System;

    public class OfflineModeChangedMessage
    {
        public bool IsOfflineMode { get; set; }
    }

    public class SystemInternetConnectionStateChangedMessage
    {
        public bool IsInternetConnected { get; set; }

        public Guid Id { get; set; }
    }
}
