/*
 * Classifies navigation locations with an extension method that reports whether a
 * LocationNavigationSettings value is one of six cabinet-related members.
 */
using ZentaNor.Client.Common.Contracts.Enums;

namespace ZentaNor.Client.Common.Infrastructure
{
	public static class LocationNavigationSettingsExtensions
	{
		/// <summary>
		/// Every value outside the six listed returns false, so a new cabinet location has to be
		/// added to this chain to count as cabinet-related.
		/// </summary>
		public static bool IsCabinetRelated(this Contracts.Enums.LocationNavigationSettings location)
		{
			return location == Contracts.Enums.LocationNavigationSettings.PersonalBin ||
				   location == Contracts.Enums.LocationNavigationSettings.SelectCabinet ||
				   location == Contracts.Enums.LocationNavigationSettings.PersonalCabinet ||
				   location == Contracts.Enums.LocationNavigationSettings.PersonalWorkspaceCabinet ||
				   location == Contracts.Enums.LocationNavigationSettings.OpenToWorkspaceCabinet ||
				   location == Contracts.Enums.LocationNavigationSettings.SaveToWorkspaceCabinet;
		}
	}
}
