/*
 * Normalises and trims envelope ids that end in ".nev" and may carry two "|"-separated numeric
 * suffixes; the regex groups are the bare id, the first suffix and the second suffix.
 */
namespace ZentaNor.SyncClient.Common.Helpers
{
    using System.Text.RegularExpressions;

    public static class EnvelopeExtensions
    {
        private static readonly Regex envelopeIdRegex = new Regex(@"(^:?\w+:\w:\w:\w:\w:[\w_\- '\+!@#$%\^&()=~`\[\]\{\};,.]+\.nev)(\|\d+)?(\|\d*)?$");

        public static string GetFormattedEnvelope(this string envelope)
        {
            return envelopeIdRegex.Replace(envelope, (match) =>
            {
                // Inserts "|1" only when the first suffix is absent, so "AB:1:2:3:4:doc.nev"
                // becomes "AB:1:2:3:4:doc.nev|1".
                return match.Groups[1].Success && !match.Groups[2].Success
                    ? match.Groups[1].Value + "|1" + match.Groups[3].Value
                    : envelope;
            });
        }

        public static string TrimEnvelopeId(this string envelopeId)
        {
            var match = envelopeIdRegex.Match(envelopeId);
            // Drops both suffixes, so "AB:1:2:3:4:doc.nev|5|2" becomes "AB:1:2:3:4:doc.nev"; input
            // that does not match is returned as is.
            return match.Groups[1].Success ? match.Groups[1].Value : envelopeId;
        }
    }
}
