/*
 * Converts profile attributes between the contract, stored and REST shapes, and computes the
 * strings a document attribute is expected to hold. ToDbModel flattens the contract wrapper into
 * the stored model. ToContractModel rebuilds the wrapper through ToRestModel.
 * GetDocumentAttributeExpectedValues reads a stored attribute together with its entry, and uses
 * GetValueForDocumentAttribute when no value list is set.
 */
using System.Collections.Generic;
using System.Linq;
using ZentaNor.DocumentImport.Contracts.Models;
using ZentaNor.DocumentImport.DAL.Models;
using ZentaNor.Rest.Contracts.Enums.V1;
using ZentaNor.Rest.Contracts.Models.V1;

namespace ZentaNor.DocumentImport.Extensions
{
    public static class ProfileAttributeExtensions
    {
        /// <summary>
        /// The stored Type holds the int form of the attribute type, so date attributes are
        /// detected by comparing this raw value.
        /// </summary>
        private const int DateAttributeType = 3;

        public static ProfileAttribute ToDbModel(this DocumentImportProfileAttribute attribute)
        {
            // ToLocalTime treats a date of Unspecified kind as UTC and converts it to local time.
            // Local and Utc dates are stored as given.
            return new ProfileAttribute
            {
                Id = attribute.Value.Id,
                DateValue = attribute.Value.DateValue.Kind == System.DateTimeKind.Unspecified
                    ? attribute.Value.DateValue.ToLocalTime()
                    : attribute.Value.DateValue,
                Description = attribute.Value.Description,
                Descriptions = attribute.Value.Descriptions,
                Value = attribute.Value.Value,
                Values = attribute.Value.Values,
                AppendLocalPath = attribute.AppendLocalPath,
                ValueString = attribute.ValueString,
                DescriptionString = attribute.DescriptionString,
                Name = attribute.Name,
                SendToServer = attribute.SendToServer,
                Type = (int) attribute.Type,
                DefaultToCurrentDate = attribute.DefaultToCurrentDate,
                MaxLength = attribute.MaxLength,
                ForceUppercase = attribute.ForceUppercase
            };
        }

        public static DocumentImportProfileAttribute ToContractModel(this ProfileAttribute attribute)
        {
            // The int is cast back to the enum without any check, so an undefined stored value
            // passes through unchanged.
            return new DocumentImportProfileAttribute
            {
                Value = attribute.ToRestModel(),
                AppendLocalPath = attribute.AppendLocalPath,
                ValueString = attribute.ValueString,
                DescriptionString = attribute.DescriptionString,
                Name = attribute.Name,
                SendToServer = attribute.SendToServer,
                Type = (NdAttributeType) attribute.Type,
                DefaultToCurrentDate = attribute.DefaultToCurrentDate,
                MaxLength = attribute.MaxLength,
                ForceUppercase = attribute.ForceUppercase
            };
        }

        /// <summary>
        /// Carries only the six value fields. The import-specific settings stay on the stored
        /// model.
        /// </summary>
        public static NdDocumentAttribute ToRestModel(this ProfileAttribute attribute)
        {
            return new NdDocumentAttribute
            {
                Id = attribute.Id,
                DateValue = attribute.DateValue,
                Description = attribute.Description,
                Descriptions = attribute.Descriptions,
                Value = attribute.Value,
                Values = attribute.Values
            };
        }

        public static List<string> GetDocumentAttributeExpectedValues(this ProfileAttribute attribute, FileSystemEntryEntity fileSystemEntryEntity)
        {
            var result = new List<string>();

            // A date attribute yields one yyyy-MM-dd string of its UTC date, or no string at all
            // when unset. Values, AppendLocalPath and ForceUppercase are never applied to dates.
            if (attribute.Type == DateAttributeType)
            {
                if (attribute.DateValue != default(System.DateTime))
                {
                    result.Add(attribute.DateValue.ToUniversalTime().ToString("yyyy-MM-dd"));
                }

                return result;
            }

            // A non-empty Values list takes precedence over the single Value. A null or empty list
            // falls through to it.
            if (attribute.Values?.Any() == true)
            {
                result.AddRange(attribute.Values);
            }
            else
            {
                // This can add a null item when Value is null and no path is appended.
                result.Add(attribute.GetValueForDocumentAttribute(fileSystemEntryEntity));
            }

            if (attribute.ForceUppercase)
            {
                // The null-conditional call keeps null items as null instead of throwing. ToUpper
                // uses the current culture.
                result = result.Select(i => i?.ToUpper()).ToList();
            }

            return result;
        }

        public static string GetValueForDocumentAttribute(this ProfileAttribute profileAttribute, FileSystemEntryEntity fileSystemEntryEntity)
        {
            // The entry's path comes first: path C:\a\b.doc with Value "X" gives "C:\a\b.doc X". A
            // blank Value gives the path alone.
            if (profileAttribute.AppendLocalPath)
            {
                return string.IsNullOrWhiteSpace(profileAttribute.Value)
                    ? fileSystemEntryEntity.Path
                    : $"{fileSystemEntryEntity.Path} {profileAttribute.Value}";
            }
            // Without the flag, Value is returned unchanged, even when it is null or blank.
            return profileAttribute.Value;
        }
    }
}
