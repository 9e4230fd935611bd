using System;
using System.Collections.Generic;
using System.Globalization;
using ZentaNor.Client.Common.Models;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using System.Linq;
using ProfileAttribute = ZentaNor.Client.Common.Models.ProfileAttribute;

namespace ZentaNor.Client.Common.Helpers
{
	using Rest.Client.Enums;
	using NdAttributeType = ZentaNor.Rest.Contracts.Enums.V1.NdAttributeType;

	public static class ProfileAttributeHelper
	{
		public static NdProfileAttribute FromProfileAttribute(this ProfileAttribute profileAttribute)
		{
			// Definition is dereferenced below without a null check, so a null Definition throws
			// here.
			Guard.ArgumentNotNull(() => profileAttribute, profileAttribute);
			return new NdProfileAttribute()
			{
				Id = profileAttribute.Id,
				Name = profileAttribute.Definition.Name,
				Value = GetAttributeValue(profileAttribute),
				RepositoryId = profileAttribute.RepositoryId
			};
		}

		/// <summary>
		/// Converts the profile attribute from the Client.Common's model to the COM's abstraction.
		/// </summary>
		/// <param name="profileAttribute">
		/// Attribute which we want to convert.
		/// </param>
		/// <returns>Profile attribute instance which implements COM's abstraction (interface).</returns>
		public static IProfileAttribute ToExtensibilityProfileAttribute(this ProfileAttribute profileAttribute)
		{
			Guard.ArgumentNotNull(() => profileAttribute, profileAttribute);
			return new COM.Models.ProfileAttribute()
			{
				Id = profileAttribute.Id,
				Name = profileAttribute.Definition.Name,
				Value = GetAttributeValue(profileAttribute),
				RepositoryId = profileAttribute.RepositoryId,
			};
		}

		/// <summary>
		/// Converts the list of attributes to the extensibility "collection" implementation.
		/// </summary>
		/// <param name="profileAttributes">
		/// Profile attributes list.
		/// </param>
		/// <returns>Collection of profile attributes which support extensibility abstraction.</returns>
		public static IProfileAttributesCollection ToExtensibilityProfileAttributes(this List<ProfileAttribute> profileAttributes)
		{
			var result = new ProfileAttributesCollection();
			// A null list is passed on as null rather than as an empty list. Each element converts
			// through ToExtensibilityProfileAttribute, so a null element fails there.
			var attributes = profileAttributes?.Select(i => i.ToExtensibilityProfileAttribute()).ToList();
			result.InitializeFromTextualRepresentation(attributes);
			return result;
		}

		/// <summary>
		/// Wraps the list of extensibility profile attributes into the extensibility "collection" implementation.
		/// </summary>
		/// <param name="profileAttributes">
		/// Extensibility profile attributes list.
		/// </param>
		/// <returns>Collection of profile attributes which support extensibility abstraction.</returns>
		public static IProfileAttributesCollection ToExtensibilityProfileAttributes(this List<IProfileAttribute> profileAttributes)
		{
			var result = new ProfileAttributesCollection();
			result.InitializeFromTextualRepresentation(profileAttributes);
			return result;
		}

		/// <summary>
		/// Creates a profile attribute from the transport data to the COM-logic's profile attribute.
		/// </summary>
		/// <param name="profileAttribute">
		/// Profile attribute which we want to convert.
		/// </param>
		/// <returns>
		/// COM-logic's profile attribute.
		/// </returns>
		public static COM.Models.ProfileAttribute FromNdProfileAttribute(this NdProfileAttribute profileAttribute)
		{
			Guard.ArgumentNotNull(() => profileAttribute, profileAttribute);
			// Value is copied as-is. Unlike the opposite conversion, no date parsing happens here.
			return new COM.Models.ProfileAttribute
			{
				Id = profileAttribute.Id,
				Name = profileAttribute.Name,
				Value = profileAttribute.Value,
				RepositoryId = profileAttribute.RepositoryId
			};
		}

		/// <summary>
		/// Only Date-typed attributes change. A date that fails to parse keeps its raw string, so
		/// Value is either a string or a DateTime.
		/// </summary>
		private static object GetAttributeValue(ProfileAttribute profileAttribute)
		{
			object value = profileAttribute.Value;
			if (profileAttribute.Definition?.Type == NdAttributeType.Date)
			{
				DateTime date;
				// Parsed with the invariant culture and shifted to UTC. For example, a value
				// carrying a +02:00 offset becomes a DateTime two hours earlier.
				if (DateTime.TryParse(profileAttribute.Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal,
					out date))
				{
					value = date;
				}
			}

			return value;
		}
	}
}
