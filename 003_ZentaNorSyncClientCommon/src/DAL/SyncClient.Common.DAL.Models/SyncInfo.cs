/*
 * Per-user settings row that holds the notification toggles, the circuit-breaker flag and the path
 * to the user's sync root folder.
 */
using System.ComponentModel.DataAnnotations;

namespace ZentaNor.SyncClient.Common.DAL.Models
{
    public class SyncInfo
    {
        #region Properties

        /// <summary>
        /// UserId is the only key, so each user has at most one row.
        /// </summary>
        [Key]
        public string UserId { get; set; }

        public string UserName { get; set; }

        public bool ShowLowDiskSpaceNotification { get; set; }

        public bool ShowWorkspaceSynchronizationWarningNotification { get; set; }

        public bool IncludeEmailsInTheActivityCenter { get; set; }

        public bool IsCircuitBreakerTriggered { get; set; }

        public string PathToUserNdSyncRootFolder { get; set; }

        #endregion
    }
}
