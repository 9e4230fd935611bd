// Stand-in for Nancy 2.x: route patterns matched against the decoded request path. A segment may hold several captures
// between literals ("{doc}|{num:int}|{ver:int}"); an int capture answers an int; "{name?}" makes a whole segment optional.
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace Nancy
{
    internal sealed class RoutePattern
    {
        private static readonly Regex Capture = new Regex(@"\{(?<name>[^:?}]+)(?::(?<constraint>[^?}]+))?(?<optional>\?)?\}");
        private readonly Regex regex;
        private readonly string[] intNames;

        public RoutePattern(string path)
        {
            var builder = new StringBuilder("^");
            var segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var segment in segments)
            {
                var captures = Capture.Matches(segment).Cast<Match>().ToList();
                if (captures.Count == 0)
                {
                    builder.Append('/').Append(Regex.Escape(segment));
                    LiteralSegments++;
                    continue;
                }

                // A segment such as {name?default}, which Nancy reads as optional with a default
                // value, does not match Capture here, so it stays a literal.
                if (captures.Count == 1 && captures[0].Length == segment.Length && captures[0].Groups["optional"].Success)
                {
                    builder.Append($"(?:/(?<{captures[0].Groups["name"].Value}>[^/]+))?");
                    continue;
                }

                builder.Append('/');
                var end = 0;
                foreach (var capture in captures)
                {
                    builder.Append(Regex.Escape(segment.Substring(end, capture.Index - end)));
                    var last = capture.Index + capture.Length == segment.Length;
                    var value = capture.Groups["constraint"].Value == "int" ? @"-?\d+" : last ? "[^/]+" : "[^/]+?";
                    builder.Append($"(?<{capture.Groups["name"].Value}>{value})");
                    end = capture.Index + capture.Length;
                }

                builder.Append(Regex.Escape(segment.Substring(end)));
            }

            builder.Append("/?$");
            regex = new Regex(builder.ToString(), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            intNames = Capture.Matches(path).Cast<Match>().Where(m => m.Groups["constraint"].Value == "int").Select(m => m.Groups["name"].Value).ToArray();
        }

        /// <summary>Literal segments count first when several routes match.</summary>
        public int LiteralSegments { get; }

        public DynamicDictionary Match(string path)
        {
            var match = regex.Match(string.IsNullOrEmpty(path) ? "/" : HttpUtility.UrlDecode(path));
            if (!match.Success)
                return null;

            var parameters = new DynamicDictionary();
            foreach (var name in regex.GetGroupNames().Where(name => !char.IsDigit(name[0]) && match.Groups[name].Success))
            {
                var value = match.Groups[name].Value;
                parameters[name] = intNames.Contains(name) ? int.Parse(value) : (object)value;
            }

            return parameters;
        }
    }
}
