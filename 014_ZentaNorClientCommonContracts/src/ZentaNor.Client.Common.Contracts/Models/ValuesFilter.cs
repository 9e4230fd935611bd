namespace ZentaNor.Client.Common.Contracts.Models
{
    using System.Collections.Generic;
    
    /// <summary>
    /// Values filter.
    /// </summary>
    public class ValuesFilter
    {
        /// <summary>
        /// Defines the filter values list/
        /// </summary>
        public ValuesFilter()
        {
            // The list starts empty so values can be added without a null check. The public setter
            // can still replace it with null.
            this.FilterValues = new List<string>();
        }

        /// <summary>
        /// Gets filter values list.
        /// </summary>
        public List<string> FilterValues { get; set; }

        /// <summary>
        /// Gets a value indicating whether
        /// does the filter include exact match.
        /// </summary>
        public bool IsExclusive { get; set; }
        
        /// <summary>
        /// This flag is separate from IsExclusive; nothing here ties the two together.
        /// </summary>
        public bool IsExcludeFilter { get; set; }
    }
}
