/*
 * Exposes one method, SetText, through an injectable interface.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IClipboardWrapper
    {
        void SetText(string text);
    }
}
