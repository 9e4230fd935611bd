/*
 * Builds the "filter" value through chained AddExtensions calls. The text collects in a
 * StringBuilder that Value returns, so the default given to the base is not what Value reports. In
 * normal mode each extension becomes an "extension eq X " clause joined by " or ". In comma mode
 * the items are joined with " , " as given.
 */
using ZentaNor.Rest.Infrastructure.RequestParameters;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZentaNor.Rest.V2.Parameters
{
    public class FilterParameter : RequestParameter<string>
    {
        private const string EqualsSign = " eq ";
        private const string OrPart = " or ";
        private const string Comma = " , ";

        private readonly StringBuilder valueBuilder = new StringBuilder();

        public FilterParameter() : base("filter", default, false)
        { }

        public override string Value => valueBuilder.ToString();

        public FilterParameter AddExtensions(string extensions, bool commaSeparated = false)
        {
            if (!string.IsNullOrWhiteSpace(extensions))
            {
                // The split does not trim, so "pdf, doc" yields "pdf" and " doc" with its leading
                // space kept.
                AddExtensions(extensions.Split(','), commaSeparated);
            }

            return this;
        }

        public FilterParameter AddExtensions(IEnumerable<string> extensions, bool commaSeparated = false)
        {
            if (extensions != null && extensions.Any())
            {
                // In normal mode, a batch added after earlier text is joined to it with " or ".
                if (valueBuilder.Length > 0 && !commaSeparated)
                {
                    valueBuilder.Append(OrPart);
                }

                if (!commaSeparated)
                {
                    // Example: {"pdf","doc"} gives "extension eq pdf  or extension eq doc ",
                    // because each clause ends with a space before the " or " joiner.
                    valueBuilder.Append(string.Join(OrPart, extensions.Select(extension => $"extension{EqualsSign}{extension} ")));
                }
                else
                {
                    valueBuilder.Append(string.Join(Comma, extensions));
                }
            }

            return this;
        }
    }
}
