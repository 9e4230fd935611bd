/*
 * Sends a list of strings as one bracketed, comma-separated text of quoted items, under an empty
 * parameter name.
 */
using ZentaNor.Rest.Infrastructure.RequestParameters;
using System.Collections.Generic;
using System.Linq;

namespace ZentaNor.Rest.V1.Parameters
{
    public class LinksParameter : RequestParameter<string>
    {
        private string value;
        public LinksParameter(IEnumerable<string> values) : base(string.Empty, null)
        {
            // For values a and b the text is ["a","b"]; an empty list gives [].
            value = "[" + string.Join(",", values.Select(i => "\"" + i + "\"")) + "]";
        }

        /// <summary>
        /// Both StringValue and Value return the prebuilt text instead of the null given to the
        /// base constructor.
        /// </summary>
        public override string StringValue => value;
        public override string Value => value;
    }
}
