/*
 * Reports one read-only flag: whether the panels are enabled.
 */
namespace ZentaNor.Client.OutlookAddIn.Interfaces
{
	public interface IOutlookPanelsStateChecker
	{
		bool ArePanelsEnabled { get; }
	}
}
