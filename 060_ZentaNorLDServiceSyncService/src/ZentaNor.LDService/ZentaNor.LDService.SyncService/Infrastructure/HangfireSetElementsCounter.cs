/*
 * Pairs a Hangfire set key with the number of elements in that set.
 */
namespace ZentaNor.LDService.SyncService.Infrastructure
{
	public class HangfireSetElementsCounter
	{
		public string SetKey { get; set; }

		public int ElementsCount { get; set; }
	}
}
