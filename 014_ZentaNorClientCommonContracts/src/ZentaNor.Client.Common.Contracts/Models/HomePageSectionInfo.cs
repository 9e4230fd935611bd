namespace ZentaNor.Client.Common.Contracts.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// Home page section.
    /// </summary>
    public class HomePageSectionInfo
    {
        /// <summary>
        /// Gets or sets section id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets column.
        /// </summary>
        public int Column { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the section is hidden.
        /// </summary>
        public bool Hidden { get; set; }

        /// <summary>
        /// Gets or sets items list.
        /// </summary>
        public List<DocumentInfo> Items { get; set; }
    }
}
