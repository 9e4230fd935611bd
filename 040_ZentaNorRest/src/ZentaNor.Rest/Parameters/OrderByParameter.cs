/*
 * Builds "$orderby" values from either the search or the lookup sort enum.
 */
using System;
using System.ComponentModel;
using System.Text;
using ZentaNor.Rest.Contracts.Enums.V1;
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V1.Parameters
{
    public class OrderByParameter: RequestParameter<string>
    {
        public OrderByParameter() : base("$orderby", default, false) { }

        /// <summary>
        /// Maps each supported search order to its token and throws NotSupportedException for any
        /// other value. A direction, if given, is appended after a space. Example: Name with
        /// Descending gives "name desc", and Name with null gives "name".
        /// </summary>
        public OrderByParameter SetValue(NdSearchOrderBy orderBy, ListSortDirection? orderByDirection = null)
        {
            var stringBuilder = new StringBuilder();
            switch (orderBy)
            {
                case NdSearchOrderBy.Relevance:
                    stringBuilder.Append("relevance");
                    break;
                case NdSearchOrderBy.LastModified:
                    stringBuilder.Append("lastMod");
                    break;
                case NdSearchOrderBy.Name:
                    stringBuilder.Append("name");
                    break;
                case NdSearchOrderBy.Id:
                    stringBuilder.Append("id");
                    break;
                default:
                    throw new NotSupportedException();
            }

            if (orderByDirection != null)
            {
                // Any direction other than Ascending produces "desc".
                stringBuilder.Append(" ")
                    .Append(orderByDirection == ListSortDirection.Ascending ? "asc" : "desc");
            }

            Value = stringBuilder.ToString();
            return this;
        }

        /// <summary>
        /// Uses the member's name lowercased with the current culture, so renaming an enum member
        /// changes the value sent.
        /// </summary>
        public OrderByParameter SetValue(NdLookupOrderByType orderBy)
        {
            Value = orderBy.ToString().ToLower();

            return this;
        }
    }
}
