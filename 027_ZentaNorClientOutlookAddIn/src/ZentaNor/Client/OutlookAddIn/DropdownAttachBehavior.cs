/*
 * Attach options are Link, Copy or Both; the default value is Link.
 */
namespace ZentaNor.Client.OutlookAddIn
{
	public enum DropdownAttachBehavior
	{
		Link,
		Copy,
		Both
	}
}
