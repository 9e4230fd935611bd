/*
 * Builds the "orderby" parameter from raw text or from a field number and direction. For example,
 * field 3 with any direction but Asc gives "3|desc". NoneValue supplies the literal "none".
 */
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V2.Parameters
{
    public class OrderByParameter : RequestParameter<string>
    {
        public OrderByParameter(string orderby) : base("orderby", orderby, true)
        {
        }
        public OrderByParameter(int sortingFiled, SortingDirection sortingDirection)
            : base("orderby", $"{sortingFiled}|{(sortingDirection == SortingDirection.Asc ? "asc" : "desc")}", true)
        { }

        public static string NoneValue => "none";
    }
}
