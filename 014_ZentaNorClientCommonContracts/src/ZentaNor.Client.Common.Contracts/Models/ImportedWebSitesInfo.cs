namespace ZentaNor.Client.Common.Contracts.Models
{
    using System;

    /// <summary>
    /// Contains imported web sites info.
    /// </summary>
    public class ImportedWebSitesInfo
    {
        /// <summary>
        /// Gets or sets WebSite Policy Identifier.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets imported web sites separated by comma list.
        /// </summary>
        public string ImportedWebSites { get; set; }

        /// <summary>
        /// Gets or sets import date.
        /// </summary>
        public DateTime ImportDate { get; set; }
    }
}
