/*
 * The four outcomes a silent save can report; Saved is the default value, 0.
 */
namespace ZentaNor.Client.OutlookAddIn
{
	public enum SilentSaveResult
	{
		Saved,
		Failed,
		InvalidLocation,
		Canceled
	}
}
