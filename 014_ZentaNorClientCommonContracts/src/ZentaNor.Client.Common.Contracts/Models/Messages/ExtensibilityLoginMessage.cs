/*
 * Carries an extensibility client's login result, with its client ID and whether to raise an
 * event.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    using ZentaNor.Client.COM;

    public class ExtensibilityLoginMessage
    {
        public bool RaiseEvent { get; set; }

        public string ClientId { get; set; }

        public ExtensibilityResult Result { get; set; }
    }
}
