using System;

namespace ZentaNor.Client.COM.Helpers
{
    /// <summary>
    /// Marks an argument of a journal method that the journal decorator writes into the journal.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public class JournalParameter : Attribute
    {
        /// <summary>
        /// The name written into the journal; the parameter name when not set.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Writes a hash of the value instead of the value itself.
        /// </summary>
        public bool HashParameterValue { get; set; }
    }
}
