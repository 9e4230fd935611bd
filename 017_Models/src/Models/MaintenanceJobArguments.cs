/*
 * Input for a maintenance job: the owning user, the target object's Guid, and the job's Type.
 */
using System;

namespace ZentaNor.DocumentImport.Contracts.Models
{
    public class MaintenanceJobArguments
    {
        public string UserId { get; set; }

        public Guid ObjectId { get; set; }

        public Type JobType { get; set; }
    }
}
