/*
 * Builds the "$select" query value as a comma-separated list of URL-encoded names. The static
 * properties supply known selection names. Custom attributes are added as their numeric ids. Every
 * append method returns the same instance, so calls can be chained onto the constructor, as the
 * cabinet folder request does.
 */
using System.Collections.Generic;
using System.Text;
using ZentaNor.Rest.Client.Helpers;
using ZentaNor.Rest.Infrastructure.Helpers;
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V1.Parameters
{
    public sealed class SelectParameter : RequestParameter<string>
    {
        public SelectParameter() : base("$select", default, false)
        {
        }

        
        public static string StandardAttributes
        {
            get {return "standardAttributes";}
        }

        public static string CheckedOutBy
        {
            get {return "checkedOutBy";}
        }

        public static string Description
        {
            get { return "description"; }
        }

        public static string Parent
        {
            get { return "parent"; }
        }

        public static string Defaulting
        {
            get { return "defaulting"; }
        }

        public static string Closed
        {
            get { return "closed"; }
        }

        public static string Deleted
        {
            get { return "deleted"; }
        }

        /// <summary>
        /// Holds the whole selection. Both Value and StringValue read from here, so the value
        /// passed to the base constructor is never used.
        /// </summary>
        private readonly StringBuilder valueBuilder = new StringBuilder();
        
        private const string DELIMITER = ",";

        public override string StringValue => valueBuilder.ToString();

        public override string Value
        {
            get { return valueBuilder.ToString(); }
        }

        /// <summary>
        /// Each id is appended as its decimal string, so [5, 12] after "standardAttributes" gives
        /// "standardAttributes,5,12". A null sequence leaves the value unchanged.
        /// </summary>
        public SelectParameter AddCustomAttributes(IEnumerable<int> attributesIds)
        {
            if (attributesIds != null)
            {
                foreach (var attributesId in attributesIds)
                {
                    AppendValue(attributesId.ToString());
                }
            }

            return this;
        }

        /// <summary>
        /// Null or empty values are skipped entirely, so no empty entries or doubled commas appear.
        /// </summary>
        public SelectParameter AppendValue(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                // The delimiter goes in only once something is already present. Only the item
                // itself is URL-encoded; the comma between items is not.
                if (!string.IsNullOrEmpty(valueBuilder.ToString()))
                {
                    valueBuilder.Append(DELIMITER);
                }

                valueBuilder.Append(UrlEncodingHelper.GetUrlEncodedString(value));
            }

            return this;
        }

        /// <summary>
        /// Appends each element through the single-value overload, so null or empty elements are
        /// skipped there.
        /// </summary>
        public SelectParameter AppendValue(IEnumerable<string> values)
        {
            if (values != null)
            {
                foreach (var value in values)
                {
                    AppendValue(value);
                }
            }

            return this;
        }
    }
}
