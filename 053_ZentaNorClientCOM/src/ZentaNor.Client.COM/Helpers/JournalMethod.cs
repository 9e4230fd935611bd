using System;

namespace ZentaNor.Client.COM.Helpers
{
    /// <summary>
    /// Marks an extensibility (COM) method whose calls the journal decorator writes into the journal.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class JournalMethod : Attribute
    {
        /// <summary>
        /// The name written into the journal; the method name when not set.
        /// </summary>
        public string Name { get; set; }
    }
}
