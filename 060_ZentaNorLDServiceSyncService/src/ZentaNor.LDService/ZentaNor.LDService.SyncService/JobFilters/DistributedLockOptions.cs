namespace ZentaNor.LDService.SyncService.JobFilters
{
	/// <summary>
	/// What the name of a resource lock starts with.
	/// </summary>
	public enum DistributedLockPrefix
	{
		None,
		/// <summary>
		/// The lock name begins with the job's name.
		/// </summary>
		JobName
	}

	/// <summary>
	/// What happens to a job that could not take its resource lock in time.
	/// </summary>
	public enum DistributedLockTimeoutAction
	{
		Default,
		Delete
	}
}
