namespace ZentaNor.Client.Common.Contracts.Models
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Contains secured document link info.
    /// </summary>
    [DataContract]
    public class SecuredDocumentLinkInfo
    {
        /// <summary>
        /// Gets or sets a value indicating whether the document security is cabinet-based.
        /// </summary>
        [DataMember]
        public bool CabinetSecuredLinkEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the document has DLP security classification.
        /// </summary>
        [DataMember]
        public bool DlpSecuredLinkProhibited { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether opening the shared link requires a password.
        /// </summary>
        [DataMember]
        public bool PasswordRequired { get; set; }

        /// <summary>
        /// Gets or sets a reason a shared link is available or prohibited.
        /// </summary>
        [DataMember]
        public string Reason { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a recipient can download a file.
        /// </summary>
        [DataMember]
        public bool IsDownloadAllowedByDefault { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if a shared link is removed before the expiration.
        /// </summary>
        [DataMember]
        public bool? IsRevoked { get; set; }

        /// <summary>
        /// Gets or sets a maximum number of days available for sharing.
        /// </summary>
        [DataMember]
        public int? MaximumExpirationDate { get; set; }
    }
}
