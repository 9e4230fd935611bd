namespace ZentaNor.Client.Common.Contracts.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// Home page items.
    /// </summary>
    public class HomeItems
    {
        /// <summary>
        /// Gets or sets columns.
        /// </summary>
        public List<HomeColumn> Columns { get; set; }
    }
}
