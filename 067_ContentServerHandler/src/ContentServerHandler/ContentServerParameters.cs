/*
 * Per-request overrides for the handler flags: a null value leaves the choice to the matching
 * handler flag.
 */
namespace ZentaNor.Rest.ContentServerHandler
{
    public class ContentServerParameters
    {
        public bool? ContentServerSupported { get; set; }
        public bool? TracingEnabled { get; set; }
        public bool? InfoRequestRequired { get; set; }
        public bool? NewVersionSpecificRetryCallRequired { get; set; }
        public bool? DoNotRetryOriginalRequestOnError { get; set; }
    }
}
