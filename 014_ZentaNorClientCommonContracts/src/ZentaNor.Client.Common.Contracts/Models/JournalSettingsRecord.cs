namespace ZentaNor.Client.Common.Contracts.Models
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// Contains Journal Settings record.
    /// </summary>
    [DataContract]
    public class JournalSettingsRecord
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="JournalSettingsRecord"/> class.
        /// </summary>
        public JournalSettingsRecord()
        {
            // Date is stamped at construction from the local clock in the shared culture-dependent
            // format. Settings stays null until it is assigned, and it is still serialized because
            // it has no EmitDefaultValue = false.
            this.Date = DateTime.Now.ToString("M/dd/yyyy HH:mm:ss,fff (UTC zzz)");
        }

        /// <summary>
        /// Gets date.
        /// </summary>
        [DataMember(Name = "date")]
        public string Date { get; set; }

        /// <summary>
        /// Gets action.
        /// </summary>
        [DataMember(Name = "action")]
        public string Action { get; set; }

        /// <summary>
        /// Gets settings values.
        /// </summary>
        [DataMember(Name = "settings")]
        public List<JournalSettingValue> Settings { get; set; }
    }
}
