/*
 * Reads Outlook add-in settings from the registry through the settings reader and turns each
 * string value into a typed result. Each getter reads its value again on every call, with no
 * caching. A missing, empty or unparsable value falls back to a fixed default, so callers get a
 * usable value even when nothing is configured. Enum values go through Enum.TryParse, which is
 * case-sensitive here and also accepts numeric strings. The attach dropdown count is also
 * range-checked, and both boolean settings pass true as the fallback.
 */
using System;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.Infrastructure;
using ZentaNor.Client.OutlookAddIn.Interfaces;

namespace ZentaNor.Client.OutlookAddIn
{
	public class OutlookSettingsAdapter : IOutlookSettingsAdapter
	{
		private readonly IRegistrySettingsReader registrySettingsReader;

		private const string OUTLOOK_FILTER_MODE = "OutlookFilterMode";
		private const string OUTLOOK_FILTER_ITEMS_COUNT_THRESHOLD = "OutlookFilterItemsCountThreshold";
		private const string OUTLOOK_FILTER_ITEMS_AGE_THRESHOLD = "OutlookFilterItemsAgeThreshold";

		private const OutlookFilterMode DEFAULT_FILTER_MODE = OutlookFilterMode.Iterate;

		private const int DEFAULT_MAX_COUNT = 1000;

		private const int DEFAULT_MAX_AGE = 180;

		private const string OUTLOOK_DROPDOWN_ATTACH_BEHAVIOR = "DropdownAttachBehavior";

		private const string OUTLOOK_ATTACH_DROPDOWN_ITEMS_COUNT = "AttachDropdownItemsCount";

		private const string OUTLOOK_ATTACH_BUTTON_BEHAVIOR = "AttachButtonBehavior";

		private const string WARN_IF_NOT_OFFICIAL_VERSION = "WarnIfNotOfficialVersion";

		private const string CREATE_ND_LOCATION_USER_PROPERTY = "CreateNdLocationUserProperty";

		private const DropdownAttachBehavior DEFAULT_DROPDOWN_ATTACH_BEHAVIOR = DropdownAttachBehavior.Copy;

		private const OutlookAttachButtonBehavior DEFAULT_ATTACH_BUTTON_BEHAVIOR = OutlookAttachButtonBehavior.ButtonWithDropdown;

		private const int DEFAULT_ATTACH_DROPDOWN_ITEMS_COUNT = 12;

		private const int MIN_ATTACH_DROPDOWN_ITEMS_COUNT = 1;

		private const int MAX_ATTACH_DROPDOWN_ITEMS_COUNT = 100;

		public OutlookSettingsAdapter(IRegistrySettingsReader registrySettingsReader)
		{
			this.registrySettingsReader = registrySettingsReader;
		}

		public OutlookFilterMode GetFilterMode()
		{
			string filterModeString = registrySettingsReader.ReadStringValue(OUTLOOK_FILTER_MODE);
			OutlookFilterMode filterMode;
			// "Iterate" parses to that member, and "iterate" fails the case-sensitive parse and
			// also ends as the default. A numeric string such as "7" is accepted even if no member
			// has that value.
			if (string.IsNullOrEmpty(filterModeString) || !Enum.TryParse(filterModeString, out filterMode))
			{
				filterMode = DEFAULT_FILTER_MODE;
			}

			return filterMode;
		}

		public int GetItemsCountToIterate()
		{
			string itemsCountToIterateString = registrySettingsReader.ReadStringValue(OUTLOOK_FILTER_ITEMS_COUNT_THRESHOLD);
			int itemsCountToIterate;
			// There is no range check here. "0" or "-5" are returned as they are, and only a
			// missing or non-integer value gives 1000.
			if (string.IsNullOrEmpty(itemsCountToIterateString) || !int.TryParse(itemsCountToIterateString, out itemsCountToIterate))
			{
				itemsCountToIterate = DEFAULT_MAX_COUNT;
			}

			return itemsCountToIterate;
		}

		public int GetMaxAge()
		{
			string maxAgeString = registrySettingsReader.ReadStringValue(OUTLOOK_FILTER_ITEMS_AGE_THRESHOLD);
			int maxAge;
			// Same rule as the count: any integer is returned unchanged, otherwise 180.
			if (string.IsNullOrEmpty(maxAgeString) || !int.TryParse(maxAgeString, out maxAge))
			{
				maxAge = DEFAULT_MAX_AGE;
			}

			return maxAge;
		}

		public DropdownAttachBehavior GetDropdownAttachBehavior()
		{
			string dropdownAttachBehaviorString = registrySettingsReader.ReadStringValue(OUTLOOK_DROPDOWN_ATTACH_BEHAVIOR);
			DropdownAttachBehavior dropdownAttachBehavior;
			// Parsed like the filter mode; an invalid or empty value gives Copy.
			if (string.IsNullOrEmpty(dropdownAttachBehaviorString) || !Enum.TryParse(dropdownAttachBehaviorString, out dropdownAttachBehavior))
			{
				dropdownAttachBehavior = DEFAULT_DROPDOWN_ATTACH_BEHAVIOR;
			}

			return dropdownAttachBehavior;
		}

		public int GetAttachDropdownItemsCount()
		{
			string attachDropdownItemsCountString = registrySettingsReader.ReadStringValue(OUTLOOK_ATTACH_DROPDOWN_ITEMS_COUNT);
			int attachDropdownItemsCount;
			// Values outside 1..100 are replaced by the default, not clamped. "0" and "150" both
			// give 12, while "1" and "100" are kept.
			if (string.IsNullOrEmpty(attachDropdownItemsCountString)
				|| !int.TryParse(attachDropdownItemsCountString, out attachDropdownItemsCount)
				|| attachDropdownItemsCount < MIN_ATTACH_DROPDOWN_ITEMS_COUNT
				|| attachDropdownItemsCount > MAX_ATTACH_DROPDOWN_ITEMS_COUNT)
			{
				attachDropdownItemsCount = DEFAULT_ATTACH_DROPDOWN_ITEMS_COUNT;
			}

			return attachDropdownItemsCount;
		}

		public OutlookAttachButtonBehavior GetOutlookAttachButtonBehavior()
		{
			string attachButtonBehaviorString = registrySettingsReader.ReadStringValue(OUTLOOK_ATTACH_BUTTON_BEHAVIOR);
			OutlookAttachButtonBehavior outlookAttachButtonBehavior;
			if (string.IsNullOrEmpty(attachButtonBehaviorString) || !Enum.TryParse(attachButtonBehaviorString, out outlookAttachButtonBehavior))
			{
				outlookAttachButtonBehavior = DEFAULT_ATTACH_BUTTON_BEHAVIOR;
			}

			return outlookAttachButtonBehavior;
		}

		public bool GetWarnIfNotOfficialVersion()
		{
			// true is passed as the reader's fallback for this setting.
			return registrySettingsReader.ReadBooleanValue(WARN_IF_NOT_OFFICIAL_VERSION, true);
		}

		public bool GetCreateNdLocationUserProperty()
		{
			return registrySettingsReader.ReadBooleanValue(CREATE_ND_LOCATION_USER_PROPERTY, true);
		}
	}
}
