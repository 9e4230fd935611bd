/*
 * How the attach control appears: a plain button, a dropdown, or both combined.
 */
namespace ZentaNor.Client.OutlookAddIn
{
	public enum OutlookAttachButtonBehavior
	{
		Button,
		Dropdown,
		ButtonWithDropdown
	}
}
