namespace ZentaNor.LDService.SyncService.Infrastructure.Interfaces
{
    /// <summary>
    /// Work done ahead of the job server start; see Execute.
    /// </summary>
    public interface IJobServicePreRunner
    {
        /// <summary>
        /// Brings the job storage in order before the job server starts.
        /// </summary>
        void Execute();
    }
}
