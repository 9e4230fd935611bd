/*
 * Stores a queued operation on a document for a user and client, with its type and whether to mark
 * the upload official; the Guid id is generated on insert.
 */
using System;
using LiteDB;

namespace ZentaNor.Client.Dal.Entities
{
    public class TaskQueueEntity
    {
        [BsonId(true)]
        public Guid Id { get; set; }

        public string DocumentId { get; set; }

        public string UserId { get; set; }

        public string ClientId { get; set; }

        public string ClientSecret { get; set; }

        public TaskQueueType OperationType { get; set; }

        public bool SetIsOfficialOnUpload { get; set; }
    }
}
