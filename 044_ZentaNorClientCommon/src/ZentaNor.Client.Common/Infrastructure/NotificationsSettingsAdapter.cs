/*
 * Wraps an INotificationsSettings store and passes most properties straight through to it. For the
 * notification documents number it adds range rules: reads fall back to the default when the
 * stored value is out of range, and writes reject out-of-range values. The Is...SettingsEnabled
 * methods report whether a setting is editable, meaning the store does not mark it read-only.
 * SaveSettings and ReloadSettings forward to the store's Save and Reload.
 */
using System;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Common.Infrastructure
{
	public class NotificationsSettingsAdapter : INotificationsSettingsAdapter
	{
		/// <summary>
		/// Inclusive bounds: Get and Set both accept values from 10 through 100.
		/// </summary>
		public const int MaxNotificationDocuments = 100;
		public const int MinNotificationDocuments = 10;

		private readonly INotificationsSettings notificationSettings;

		public NotificationsSettingsAdapter(INotificationsSettings notificationSettings)
		{
			this.notificationSettings = notificationSettings;
		}

		public int MaxNotificationDocumentsNumber => MaxNotificationDocuments;

		public int MinNotificationDocumentsNumber => MinNotificationDocuments;

		public bool WarnIfNotOfficialVersion
		{
			get => this.notificationSettings.WarnIfNotOfficialVersion;
			set => this.notificationSettings.WarnIfNotOfficialVersion = value;
		}

		public bool PinActivityCenterOnStartup
		{
			get => this.notificationSettings.PinActivityCenterOnStartup;
			set => this.notificationSettings.PinActivityCenterOnStartup = value;
		}

		public bool ShowZeroByteError => this.notificationSettings.ShowZeroByteError;

		public void ReloadSettings()
		{
			this.notificationSettings.Reload();
		}

		public bool IsNotificationDocumentsNumberSettingsEnabled()
		{
			// nameof keeps the key in step with the property name, so renaming the property also
			// renames the key that is checked.
			return !this.notificationSettings.IsReadOnlySettings(nameof(INotificationsSettings.NotificationDocumentsNumber));
		}

		public void SaveSettings()
		{
			this.notificationSettings.Save();
		}

		public int GetNotificationDocumentsNumber()
		{
			int currentValue = this.notificationSettings.NotificationDocumentsNumber;

			// Example: a stored 5 or 150 falls outside 10..100, so the setting's default is
			// returned instead. The default is turned into text and parsed, is not range-checked,
			// and a non-numeric default makes int.Parse throw FormatException.
			if (currentValue > MaxNotificationDocuments || currentValue < MinNotificationDocuments)
				return int.Parse(this.notificationSettings
					.GetDefaultValue(nameof(INotificationsSettings.NotificationDocumentsNumber)).ToString());
			return currentValue;
		}

		public void SetNotificationDocumentsNumber(int value)
		{
			// Unlike the getter, which falls back to the default, the setter throws, so no
			// out-of-range number reaches the store.
			if (value < MinNotificationDocuments || value > MaxNotificationDocuments)
				throw new ArgumentOutOfRangeException(nameof(value));
			this.notificationSettings.NotificationDocumentsNumber = value;
		}
		public bool IsWarnIfNotOfficialVersionSettingsEnabled()
		{
			return !this.notificationSettings.IsReadOnlySettings(nameof(INotificationsSettings.WarnIfNotOfficialVersion));
		}

		public bool IsPinActivityCenterOnStartupSettingEnabled()
		{
			return !this.notificationSettings.IsReadOnlySettings(nameof(INotificationsSettings.PinActivityCenterOnStartup));
		}

		public bool IsCheckDisabledAddinsEnabled()
		{
			// Returns the stored flag itself, whereas the other Is...Enabled methods check whether
			// a setting is read-only.
			return this.notificationSettings.CheckDisabledAddins;
		}
	}
}
