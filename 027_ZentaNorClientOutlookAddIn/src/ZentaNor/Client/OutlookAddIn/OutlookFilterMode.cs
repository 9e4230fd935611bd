/*
 * Three filter modes; Restrict is the default value, 0.
 */
namespace ZentaNor.Client.OutlookAddIn
{
	public enum OutlookFilterMode
	{
		Restrict,
		Find,
		Iterate
	}
}
