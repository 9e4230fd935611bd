/*
 * Exposes whether local folder links are disabled, as a method instead of a property.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface ILocalFoldersAccessSettings
{
    bool GetLocalFolderLinksDisabled();
}
