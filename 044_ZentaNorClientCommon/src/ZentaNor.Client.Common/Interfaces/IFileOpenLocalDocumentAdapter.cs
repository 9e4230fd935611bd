/*
 * Shows a local open-file dialog filtered by comma-separated extensions, returning a string.
 */
namespace ZentaNor.Client.Common.Interfaces
{
    public interface IFileOpenLocalDocumentAdapter
    {
        string OpenLocalOpenDialog(string commaSeparatedExtensions, string initialDirectory, string fileExtensionLabel);
    }
}
