/*
 * Entity keyed by Id that stores a user's name, email and organization.
 */
using System.ComponentModel.DataAnnotations;

namespace ZentaNor.SyncClient.Common.DAL.Models
{
    public class NdSyncUserInfo
    {
        [Key]
        public string Id { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public string Organization { get; set; }
    }
}
