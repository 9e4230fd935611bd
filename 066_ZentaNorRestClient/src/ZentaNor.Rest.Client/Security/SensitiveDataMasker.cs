using System.Text.RegularExpressions;

namespace ZentaNor.Rest.Client.Security
{
    /// <summary>Hides codes, tokens and secrets before a request or an answer is written to the trace.</summary>
    public static class SensitiveDataMasker
    {
        private static readonly Regex sensitiveValues = new Regex(
            "(?<=\"?\\b(code|code_verifier|refresh_token|access_token|client_secret|Authorization)\\b\"?[:=]\\s*\"?)[^\"&\\s]+",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        public static string Mask(string text)
        {
            return string.IsNullOrEmpty(text) ? text : sensitiveValues.Replace(text, "*****");
        }
    }
}
