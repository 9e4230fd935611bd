/*
 * Event payload for a restored session; EventName is read-only and always equals the class name.
 */
namespace ZentaNor.DocumentImport.Models.SplunkEvents
{
    using System;

    public class SessionRestored
    {
        public string EventName { get; } = nameof(SessionRestored);

        public string UserId { get; set; }

        public Guid SessionId { get; set; }

        public DateTime Timestamp { get; set; }
    }
}
