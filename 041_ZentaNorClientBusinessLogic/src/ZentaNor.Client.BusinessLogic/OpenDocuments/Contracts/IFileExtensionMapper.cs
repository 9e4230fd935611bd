/*
 * Maps a file extension to a list of process names, so one extension may match several processes.
 */
using System.Collections.Generic;

namespace ZentaNor.Client.BusinessLogic.OpenDocuments
{
    public interface IFileExtensionMapper
    {
        List<string> GetProcessName(string extension);
    }
}
