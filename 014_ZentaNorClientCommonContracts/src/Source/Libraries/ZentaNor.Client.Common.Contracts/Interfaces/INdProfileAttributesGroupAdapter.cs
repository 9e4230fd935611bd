using ZentaNor.Client.Common.Contracts.Infrastructure.ProfileAttribureGroups;
using System.Collections.Generic;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
	/// <summary>
	/// Contract that's used to get profile attribute Groups.
	/// </summary>
	public interface INdProfileAttributesGroupAdapter
	{
		/// <summary>
		///     Determines whether organization has attribute groups configured.
		/// </summary>
		/// <returns>True if configured, otherwise false.</returns>
		bool IsProfileGroupsConfigured();

		/// <summary>
		///     Gets attribute groups.
		/// </summary>
		/// <param name="cabinetId">Attribute is cabinet specific, one can provide cabinet id(optional).</param>
		/// <param name="attributesIds">
		///     Sometimes we need to filter groups with allowed attribute ids, otherwise we will get all groups.
		///     One may pass attribute ids here to get only those groups, that contains at least one of these attributes.
		/// </param>
		/// <returns>Groups.</returns>
		CabinetGroups GetGroups(string cabinetId, List<int> attributesIds);
	}
}
