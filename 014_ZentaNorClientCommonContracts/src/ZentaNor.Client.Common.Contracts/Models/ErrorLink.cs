namespace ZentaNor.Client.Common.Contracts.Models
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines an <see cref="ErrorLink"/> object.
    /// </summary>
    [DataContract]
    public class ErrorLink
    {
        /// <summary>
        /// Gets or sets external URI.
        /// </summary>
        [DataMember]
        public string LinkUri { get; set; }

        /// <summary>
        /// Gets or sets a link text.
        /// </summary>
        [DataMember]
        public string LinkText { get; set; }

        /// <summary>
        /// Gets or sets a text that shown before the link.
        /// </summary>
        [DataMember]
        public string TextBeforeLink { get; set; }

        /// <summary>
        /// Gets or sets a text thaht shown after a link.
        /// </summary>
        [DataMember]
        public string TextAfterLink { get; set; }
    }
}
