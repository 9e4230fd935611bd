/*
 * Opens a local file dialog filtered by comma-separated extensions and returns a string.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface IFileOpenLocalDocumentAdapter
{
    string OpenLocalOpenDialog(string commaSeparatedExtensions, string initialDirectory, string fileExtensionLabel);
}
