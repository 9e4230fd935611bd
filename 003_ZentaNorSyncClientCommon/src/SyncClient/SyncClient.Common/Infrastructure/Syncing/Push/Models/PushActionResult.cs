namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models
{
	 
	/// <summary>
	/// Immutable outcome of one push action. Only wasSkipped is required, and the other flags
	/// default to false, as they also do in default(PushActionResult).
	/// </summary>
	public  struct PushActionResult
	{
		public bool WasSkipped                      { get; }
		public bool WasSuccessfullyExecuted         { get; }
		public bool WasExecutedOnWeb                { get; }
		public bool ShouldItemOverlayIconBeUpdated  { get; }
		public bool IsItemPlacedInNotSyncedContainer{ get; }


		public PushActionResult(bool wasSkipped, bool wasSuccessfullyExecuted = false, bool wasExecutedOnWeb = false, bool shouldItemOverlayIconBeUpdated = false, bool isItemPlacedInNotSyncedContainer = false)
		{
			WasSkipped                      = wasSkipped;
			WasSuccessfullyExecuted         = wasSuccessfullyExecuted;
			WasExecutedOnWeb                = wasExecutedOnWeb;
			ShouldItemOverlayIconBeUpdated  = shouldItemOverlayIconBeUpdated;
			IsItemPlacedInNotSyncedContainer= isItemPlacedInNotSyncedContainer;
		}
	}
}
