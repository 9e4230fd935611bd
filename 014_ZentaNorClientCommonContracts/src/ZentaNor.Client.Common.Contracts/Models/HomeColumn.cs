namespace ZentaNor.Client.Common.Contracts.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// Column definition on the home page.
    /// </summary>
    public class HomeColumn
    {
        /// <summary>
        /// Gets or sets section number.
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// Gets sections on the column.
        /// </summary>
        public List<HomeSection> Sections { get; set; }
    }
}
