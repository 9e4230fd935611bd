/*
 * Describes one queued import job: the user who started it, the session and entity it acts on, the
 * job type to run and its cancellation context. The constructor rejects a null or empty user id,
 * empty GUIDs and null type or context through EnsureThat, so these five members are always set
 * and never change afterwards.
 */
namespace ZentaNor.DocumentImport.Models
{
    using System;

    using EnsureThat;

    internal class EnqueuedImportJobModel
    {
        public EnqueuedImportJobModel(string userId, Guid sessionId, Guid entityId, Type jobType, JobCancellationContext cancellationContext)
        {
            this.CancellationContext = Ensure.Any.IsNotNull(cancellationContext, nameof(cancellationContext));
            this.UserId = Ensure.String.IsNotNullOrEmpty(userId, nameof(userId));
            this.SessionId = Ensure.Guid.IsNotEmpty(sessionId, nameof(sessionId));
            this.EntityId = Ensure.Guid.IsNotEmpty(entityId, nameof(entityId));
            this.JobType = Ensure.Any.IsNotNull(jobType, nameof(jobType));
        }

        public string UserId { get; }

        public Guid SessionId { get; }

        public Guid EntityId { get; }

        public Type JobType { get; }

        /// <summary>
        /// Gets or sets the model of the job, which should be run if the current one succeeds.
        /// </summary>
        public EnqueuedImportJobModel ContinuationJob { get; set; }

        /// <summary>
        /// Not set by the constructor, so it starts at 0.
        /// </summary>
        public int Attempt { get; set; }

        public JobCancellationContext CancellationContext { get; }

        public bool PredecessorJobFailed { get; set; }

        public bool IsManualRetry { get; set; }
    }
}
