using ZentaNor.Client.Common.Contracts.Enums;

namespace ZentaNor.Client.Common.Infrastructure
{
	public static class LocationNavigationSettingsExtensions
	{
		public static bool IsCabinetRelated(this LocationNavigationSettings location)
		{
			return location == LocationNavigationSettings.PersonalBin ||
				   location == LocationNavigationSettings.PersonalCabinet ||
				   location == LocationNavigationSettings.PersonalWorkspaceCabinet;
		}
	}
}
