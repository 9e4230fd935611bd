using ZentaNor.Rest.Contracts.Enums.V2;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class FieldQuery
    {
        /// <summary>
        /// Nullable, so a query without a field stays distinct from the enum's first value.
        /// </summary>
        public QueryField? Field { get; set; }
        public string Query { get; set; }
        public bool Not { get; set; }

        /// <summary>
        /// The value that is used to build the autocomplete dropdown options.
        /// If it's a value pair on the "Query" will contain the value in the format 1~einstein instead of einstein.
        /// </summary>
        public string DisplayValue { get; set; }
    }
}
