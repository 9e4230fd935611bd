/*
 * Reads and records, per folder ID and view name, whether the Nd location column has been added.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface IFolderViewDataAdapter
{
    bool CheckNdLocationColumnAddedToFolder(string folderId, string viewName);
    void UpdateNdLocationColumnInfo(string folderId, string viewName, bool hasBeenAdded);
}
