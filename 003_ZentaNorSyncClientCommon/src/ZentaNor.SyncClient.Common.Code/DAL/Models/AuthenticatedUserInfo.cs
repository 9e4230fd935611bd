/*
 * Key-value row that Entity Framework persists, using Key as the primary key.
 */
using System.ComponentModel.DataAnnotations;

namespace ZentaNor.SyncClient.Common.DAL.Models
{
    public class AuthenticatedUserInfo
    {
        [Key]
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
