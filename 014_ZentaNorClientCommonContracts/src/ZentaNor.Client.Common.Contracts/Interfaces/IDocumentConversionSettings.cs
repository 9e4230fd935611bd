/*
 * One readable and writable flag, PreserveAttachmentMarkup.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IDocumentConversionSettings
	{
        bool PreserveAttachmentMarkup { get; set; }
    }
}
