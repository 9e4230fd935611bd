/*
 * Decides whether a path lies inside the ndSync folder under the current user's profile directory,
 * using a plain prefix match.
 */
using System.IO;

namespace ZentaNor.SyncServiceClient
{
    public static class NdSyncHelper
    {
        private const string NdSyncRootFolderName = "ndSync";

        /// <summary>
        /// The trailing separator stops a sibling folder such as ndSyncOld from matching.
        /// </summary>
        private static readonly string ndSyncRootFolderPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), NdSyncRootFolderName) + Path.DirectorySeparatorChar;

        public static bool CheckIfNdSyncItem(string itemPath)
        {
            return itemPath.StartsWith(ndSyncRootFolderPath);
        }
    }
}
