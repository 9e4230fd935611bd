// Stand-in for Nancy: route patterns ("/cabinet/{id}", "/syncnow/{cabinetId?}") matched against a request path.
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Nancy
{
    internal sealed class RoutePattern
    {
        private static readonly Regex Capture = new Regex(@"^\{(?<name>[^?}]+)(?<optional>\?)?(?<default>[^}]*)\}$");
        private readonly Regex regex;
        private readonly string[] names;

        public RoutePattern(string path)
        {
            var builder = new StringBuilder("^");
            var segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var segment in segments)
            {
                var capture = Capture.Match(segment);
                if (!capture.Success)
                {
                    builder.Append('/').Append(Regex.Escape(segment));
                    LiteralSegments++;
                    continue;
                }

                // A default written after the ? is matched but never put into the parameters,
                // unlike Nancy, which supplies it when the segment is absent.
                var name = capture.Groups["name"].Value;
                builder.Append(capture.Groups["optional"].Success ? $"(?:/(?<{name}>[^/]+))?" : $"/(?<{name}>[^/]+)");
            }

            builder.Append("/?$");
            regex = new Regex(builder.ToString(), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            names = regex.GetGroupNames().Where(name => !char.IsDigit(name[0])).ToArray();
        }

        /// <summary>Literal segments count first when several routes match.</summary>
        public int LiteralSegments { get; }

        public DynamicDictionary Match(string path)
        {
            var match = regex.Match(string.IsNullOrEmpty(path) ? "/" : path);
            if (!match.Success)
                return null;

            var parameters = new DynamicDictionary();
            foreach (var name in names)
            {
                if (match.Groups[name].Success)
                    parameters[name] = Uri.UnescapeDataString(match.Groups[name].Value);
            }

            return parameters;
        }
    }
}
