/*
 * Converts profile attributes between the client model, the Nd model, the extensibility COM model
 * and REST DTOs. The single-attribute conversions copy id, name, value and repository id.
 * Conversions from the client model turn date-typed values into DateTime through
 * GetAttributeValue. ToRestDtos then puts DateTime values into DateValue and everything else into
 * a string Value. The collection conversions build a ProfileAttributesCollection and fill it from
 * a list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Enums.V1;
using ZentaNor.Rest.Contracts.Models.V1;
using ProfileAttribute = ZentaNor.Client.Common.Contracts.Models.ProfileAttribute;

namespace ZentaNor.Client.Common.Contracts
{
	public static class ProfileAttributeHelper
	{
		/// <summary>
		/// Throws on a null attribute. Definition must also be non-null, because its Name is read
		/// directly.
		/// </summary>
		public static NdProfileAttribute FromProfileAttribute(this ProfileAttribute profileAttribute)
		{
			if (profileAttribute == null)
			{
				throw new ArgumentNullException(nameof(profileAttribute));
			}

			return new NdProfileAttribute
			       {
				       Id = profileAttribute.Id,
				       Name = profileAttribute.Definition.Name,
				       Value = GetAttributeValue(profileAttribute),
					   RepositoryId = profileAttribute.RepositoryId
			       };
		}
		
		public static IProfileAttribute ToExtensibilityProfileAttribute(this ProfileAttribute profileAttribute)
		{
    		if (profileAttribute == null)
			{
				throw new ArgumentNullException(nameof(profileAttribute));
			}

			return new COM.Models.ProfileAttribute
			       {
				       Id = profileAttribute.Id,
				       Name = profileAttribute.Definition.Name,
				       Value = GetAttributeValue(profileAttribute),
					   RepositoryId = profileAttribute.RepositoryId
			       };
		}

		public static IProfileAttributesCollection ToExtensibilityProfileAttributes(this List<ProfileAttribute> profileAttributes)
		{
			var returnValue = new ProfileAttributesCollection();

			// A null list gives a null extensionList through NullCheck, which is passed on to
			// InitializeFromTextualRepresentation as it is.
			var extensionList = profileAttributes.NullCheck(i => i.Select(j => j.ToExtensibilityProfileAttribute()).ToList());

			returnValue.InitializeFromTextualRepresentation(extensionList);
			return returnValue;
		}

		public static IProfileAttributesCollection ToExtensibilityProfileAttributes(this List<IProfileAttribute> profileAttributes)
		{
			var returnValue = new ProfileAttributesCollection();

			returnValue.InitializeFromTextualRepresentation(profileAttributes);
			return returnValue;
		}

		public static List<NdDocumentAttribute> ToRestDtos(this NdProfileAttributesCollection attributes)
		{
			var returnValue = new List<NdDocumentAttribute>();

			// A null collection throws once enumerated. Each element becomes one DTO whose
			// Description is the attribute name.
			foreach (NdProfileAttribute attribute in attributes)
			{
				var restModelForAttribute = new NdDocumentAttribute
				                            {
					                            Id = attribute.Id,
					                            Description = attribute.Name
				                            };

				// A DateTime goes to DateValue and leaves Value unset. Any other value becomes its
				// string form, and a null value stays null.
				if (attribute.Value is DateTime)
				{
					restModelForAttribute.DateValue = (DateTime)attribute.Value;
				}
				else
				{
					restModelForAttribute.Value = attribute.Value?.ToString();
				}

				returnValue.Add(restModelForAttribute);
			}

			return returnValue;
		}

		public static COM.Models.ProfileAttribute FromNdProfileAttribute(this NdProfileAttribute profileAttribute)
		{
			if (profileAttribute == null)
			{
				throw new ArgumentNullException(nameof(profileAttribute));
			}

			// Copies Value as it is, with no date parsing, unlike the conversions from the client
			// model.
			return new COM.Models.ProfileAttribute
					   {
						   Id = profileAttribute.Id,
						   Name = profileAttribute.Name,
						   Value = profileAttribute.Value,
						   RepositoryId = profileAttribute.RepositoryId
					   };
		}

		private static object GetAttributeValue(ProfileAttribute profileAttribute)
		{
			var returnValue = (object)profileAttribute.Value;

			// Only date-typed attributes are parsed, using the invariant culture and converted to
			// UTC; for example, 10:00 at offset +02:00 becomes 08:00 UTC. Text that fails to
			// parse, and attributes of any other type, keep the raw string.
			if (profileAttribute.Definition?.Type == NdAttributeType.Date 
				&& DateTime.TryParse(profileAttribute.Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var parsedDate))
			{
				returnValue = parsedDate;
			}

			return returnValue;
		}
	}
}
