/*
 * Reads add-in settings through one getter each: filter mode, iteration count, maximum age, attach
 * behaviors and item count, and two boolean switches.
 */
namespace ZentaNor.Client.OutlookAddIn.Interfaces
{
	public interface IOutlookSettingsAdapter
	{
		OutlookFilterMode GetFilterMode();

		int GetItemsCountToIterate();

		int GetMaxAge();

		DropdownAttachBehavior GetDropdownAttachBehavior();

		int GetAttachDropdownItemsCount();

		OutlookAttachButtonBehavior GetOutlookAttachButtonBehavior();

        bool GetWarnIfNotOfficialVersion();

		bool GetCreateNdLocationUserProperty();
    }
}
