/*
 * A folder cleaner started for a folder and user with a cancellation token. It also has a timer
 * method that takes a local due time.
 */
using System;
using System.Threading;

namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface IFolderCleaner
{
    void Start(string folderPath, string userId,
        CancellationToken cancellationToken);
    void Stop();
    void StartRemoveFilesByTimer(DateTime dueTimeLocal, bool restart = false);
}
