/*
 * Invalidates controls by id; the params overload accepts any number of ids.
 */
namespace ZentaNor.Client.OutlookAddIn.Interfaces
{
	public interface IOutlookWrapper
	{
		void InvalidateControl(string controlId);

		void InvalidateControls(params string[] controlIds);
	}
}
