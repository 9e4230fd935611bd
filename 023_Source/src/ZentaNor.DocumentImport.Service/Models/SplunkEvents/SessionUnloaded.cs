/*
 * Event payload for an unloaded session; EventName is read-only and always equals the class name.
 */
namespace ZentaNor.DocumentImport.Models.SplunkEvents
{
    using System;

    public class SessionUnloaded
    {
        public string EventName { get; } = nameof(SessionUnloaded);

        public string UserId { get; set; }

        public Guid SessionId { get; set; }

        public DateTime Timestamp { get; set; }
    }
}
