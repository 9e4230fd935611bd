/*
 * Message carrying one text value for the open-as-new-version case.
 */
namespace ZentaNor.Client.Common.Models.Messages
{
    public class OpenAsNewVersionMessage
    {
        public string Message { get; set; }
    }
}
