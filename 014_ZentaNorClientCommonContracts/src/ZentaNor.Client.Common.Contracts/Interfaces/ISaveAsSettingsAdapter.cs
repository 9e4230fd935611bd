/*
 * Read-write flag for closing the Word document on convert.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface ISaveAsSettingsAdapter
    {
        bool CloseWordDocumentOnConvert { get; set; }
    }
}
