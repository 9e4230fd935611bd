namespace ZentaNor.Client.Common.Contracts.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// Section definition on home page.
    /// </summary>
    public class HomeSection
    {
        /// <summary>
        /// Gets or sets section id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets column definition on home page.
        /// </summary>
        public int Column { get; set; }

        /// <summary>
        /// Gets or sets section name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the section is hidden.
        /// </summary>
        public bool Hidden { get; set; }

        /// <summary>
        /// Gets or sets item list.
        /// </summary>
        public List<HomeItem> Items { get; set; }

        /// <summary>
        ///  Gets or sets total count of the items in current section.
        /// </summary>
        public int ItemsTotalCount { get; set; }
    }
}
