using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.Interfaces;

/// <summary>
/// Takes docId and userId together wherever a task queue item is tracked.
/// </summary>
public interface IExtensibilityDataAdapter
{
    /// <summary>
    /// Sets the task queue item tracking flags for a downloaded document for a specific user. Needs to be executed
    /// before OLE/COM extensibility is triggered.
    /// </summary>
    /// <param name="clientId">fk_ow</param>
    void AddTaskQueueItem(string docId, string userId, string clientId, string clientSecret, bool setIsOfficialOnUpload);

    /// <summary>
    /// Gets a TaskQueueItem object with the task queue item tracking flags. Needs to be executed after
    /// OLE/COM extensibility is finished.
    /// </summary>
    TaskQueueInfo GetTaskQueue(string docId, string userId);

    /// <summary>
    /// Deletes the task queue item tracking flags for a downloaded document for a specific user. Needs to be executed before
    /// the work plan's SaveFile function.
    /// </summary>
    void DeleteTaskQueueItem(string docId, string userId);

    void SaveExtensibilityTitle(string clientId, string title);

    /// <summary>
    /// Save-as results are identified only by file path. Add, Get and Remove must receive a
    /// matching path for one document.
    /// </summary>
    ExtensibilitySaveAsOperationResult GetExtensibilitySaveAsResult(string filePath);

    /// <summary>
    /// originalDocumentOfficialVersion and overwriteConfirmationResult are nullable, so
    /// implementations must accept null for either.
    /// </summary>
    void AddExtensibilitySaveAsResultForDocument(string filePath, bool isNew, bool isNewVersion, bool isNewCopy,
        int? originalDocumentOfficialVersion,
        OverwriteConfirmationResult? overwriteConfirmationResult, bool isOfficial);

    void RemoveExtensibilitySaveAsResultForDocument(string filePath);
}
