/*
 * Turns REST document models into StorageItemInfo objects. The list overload maps each entry of a
 * ListViewResponse's Results through the single-document overload and passes the same
 * convertParams along. The single overload picks a version number and a matching version entry,
 * then fills the StorageItemInfo fields from the model. Most reads tolerate nulls, so missing
 * parts of the model leave fields null or at their defaults.
 */
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces.Converters;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.BusinessLogic.Converters
{
    public class StorageItemConverter
        : IListViewResponseConverter<IEnumerable<StorageItemInfo>>,
            IResponseConverter<IEnumerable<StorageItemInfo>, ListViewResponse>,
            IResponseConverter<StorageItemInfo, DocumentModel>
    {
        /// <summary>
        /// Subtracted from each custom attribute id. For example, an id of 1007 in the response
        /// becomes 7 in ProfileAttributeShort.Id.
        /// </summary>
        private const int AttributeIdentifierShift = 1000;

        public IEnumerable<StorageItemInfo> Convert(ListViewResponse response, params object?[] convertParams)
        {
            // Select is lazy, so the documents are converted each time the returned sequence is
            // enumerated, not when this method returns.
            return response.Results.Select(documentModel => Convert(documentModel, convertParams));
        }

        public StorageItemInfo Convert(DocumentModel response, params object?[] convertParams)
        {
            // An explicit Version wins, then the official version, then 0. For example, Version
            // null with Official 3 gives 3.
            var versionNumber = response.Version ?? response.Versions?.Official ?? 0;
            // Looks first for the entry matching versionNumber, then for the official entry. If
            // Version is 5 and no entry 5 exists while Official is 3, entry 3 supplies the label
            // and checksum even though Version stays 5.
            var versionModel = response.Versions?.Versions?.FirstOrDefault(version => version.Number == versionNumber)
                               ?? response.Versions?.Versions?.FirstOrDefault(version => version.Number == response.Versions?.Official)
                               ?? null;
            var versionLabel = versionModel?.Label ?? response.Versions?.OfficialVersionLabel ?? "0";
            var documentInfo = new StorageItemInfo
            {
                Id = response.GetFormattedEnvelope(),
                Identifier = response.DocId,
                ItemType = StorageItemInfo.TranslateItemTypeFromExtension(response.Attributes?.Ext),
                Name = response.Attributes?.Name,
                Extension = response.Attributes?.Ext,
                CreatedBy = response.Attributes?.CreatedBy,
                LastModified = response.Attributes?.Modified.ToLocalTime(),
                Url = response.Locations?.Url,
                Version = versionNumber,
                VersionLabel = versionLabel,
                EmailInformation = response.Email,
                VersionsCount = response.Versions?.Count ?? 0,
                IsCheckedOut = !string.IsNullOrWhiteSpace(response.CheckedOut?.Name),
                CheckedOutBy = response.CheckedOut?.Guid,
                ProfileAttributesShort = response.CustomAttributes?.Select(attribute => new ProfileAttributeShort
                {
                    Id = attribute.Id - AttributeIdentifierShift,
                    Description = ProfileAttributeValueHelper.JoinMultipleDescriptions(attribute.Description),
                    Value = ProfileAttributeValueHelper.JoinMultipleValues(attribute.Value, ";"),
                    DateValue = ProfileAttributeValueHelper.GetDateTimeValue(attribute.Value?.FirstOrDefault()),
                    NumericValue = ProfileAttributeValueHelper.GetNumericValue(attribute.Value?.FirstOrDefault()),
                    Values = attribute.Value?.ToList(),
                    Descriptions = attribute.Description?.ToList()
                }).ToList(),
                Versions = response.Versions,
                LockInfo = response.LockDocument,
                IsLocked = response.Status?.Locked ?? false,
                Checksum = versionModel?.Checksum,
                ChecksumAlgorithm = versionModel?.ChecksumAlgorithm
            };

            return documentInfo;
        }
    }
}
