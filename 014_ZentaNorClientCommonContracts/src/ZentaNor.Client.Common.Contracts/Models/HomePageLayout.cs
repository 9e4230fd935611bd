namespace ZentaNor.Client.Common.Contracts.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// Home page layout definition.
    /// </summary>
    public class HomePageLayout
    {
        /// <summary>
        /// Gets list of columns.
        /// </summary>
        public List<HomeColumn> Columns { get; set; }
    }
}
