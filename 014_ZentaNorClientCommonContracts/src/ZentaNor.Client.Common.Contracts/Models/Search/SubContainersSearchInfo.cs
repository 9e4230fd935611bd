/*
 * Holds sub-container IDs and whether the folder tree was processed; that flag starts out false.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Search
{
    using System.Collections.Generic;

    public class SubContainersSearchInfo
    {
        public bool FolderTreeProcessed { get; set; } = false;

        public List<string> SubContainerIds { get; set; }
    }
}
