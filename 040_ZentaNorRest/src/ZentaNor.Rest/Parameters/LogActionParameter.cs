/*
 * Represents the "logAction" parameter, with static properties giving the logged action names.
 * These are capitalised ("Open", "Print"), unlike the values in ActionParameter, so they must be
 * sent exactly as written.
 */
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V1.Parameters
{
    public class LogActionParameter: RequestParameter<string>
    {
        public LogActionParameter(string value) : base("logAction", value, false) { }

        public static string Open
        {
            get { return "Open"; }
        }

        public static string Print
        {
            get { return "Print"; }
        }

        public static string Save
        {
            get { return "Save"; }
        }

        public static string EmailLink
        {
            get { return "EmailLink"; }
        }

        public static string EmailCopy
        {
            get { return "EmailCopy"; }
        }

        public static string Copied
        {
            get { return "Copied"; }
        }
    }
}
