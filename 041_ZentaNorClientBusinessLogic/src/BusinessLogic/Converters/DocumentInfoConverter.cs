/*
 * Builds a DocumentInfo from a document model by combining the results of injected converters with
 * fields read straight from the model. The storage item result supplies identity, version,
 * checkout and lock data. Its version number picks the matching entry in the model's version list,
 * which provides the MIP policy name and flag. DLP rules come from the DLP converter and are also
 * reduced to a flag mask; missing status and access values default to false, and numeric ones to
 * 0.
 */
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces.Converters;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models.V1;
using V2 = ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.BusinessLogic.Converters
{
    public class DocumentInfoConverter : IResponseConverter<DocumentInfo, V2.DocumentModel>
    {
        /// <summary>
        /// Supplies the base fields that are copied through, including the version number used to
        /// find the MIP version.
        /// </summary>
        private readonly IResponseConverter<StorageItemInfo, V2.DocumentModel> storageItemConverter;
        private readonly IResponseConverter<NdDocumentPermission, V2.Permission> permissionConverter;
        private readonly IResponseConverter<List<DlpRules>, V2.DocumentModel> dlpConverter;
        private readonly IResponseConverter<List<DocumentContainer>, V2.DocumentModel> documentContainerConverter;
        /// <summary>
        /// Used only to turn rule lists and a version's DLP policy into integer flag masks.
        /// </summary>
        private readonly IDlpConverter dlpRulesConverter;

        public DocumentInfoConverter(
            IResponseConverter<StorageItemInfo, V2.DocumentModel> storageItemConverter,
            IResponseConverter<NdDocumentPermission, V2.Permission> permissionConverter,
            IResponseConverter<List<DlpRules>, V2.DocumentModel> dlpConverter,
            IResponseConverter<List<DocumentContainer>, V2.DocumentModel> documentContainerConverter,
            IDlpConverter dlpRulesConverter)
        {
            this.storageItemConverter = storageItemConverter;
            this.permissionConverter = permissionConverter;
            this.dlpConverter = dlpConverter;
            this.dlpRulesConverter = dlpRulesConverter;
            this.documentContainerConverter = documentContainerConverter;
        }

        /// <summary>
        /// The storage item and DLP rules are converted once, up front. The storage item's version
        /// drives the MIP lookup, and the rule list is reused for both DLPRules and DLPFlag.
        /// </summary>
        public DocumentInfo Convert(V2.DocumentModel response, params object[] convertParams)
        {
            var storageItem = storageItemConverter.Convert(response, convertParams);
            var classifications = dlpConverter.Convert(response, convertParams);
            // Matches on the storage item's version number. With no match, mipVersion is null, so
            // MipPolicyName becomes null and MipFlag is 0, because ConvertToFlags returns 0 for a
            // null policy.
            var mipVersion = response.Versions?.Versions?.FirstOrDefault(i => i.Number == storageItem.Version);

            // Nested values missing from the model fall back to null for references, false for
            // status and access flags, and 0 for size and latest version number. Permissions is
            // null when the model carries no permissions, and each ACL entry is converted with the
            // same parameters. DlpPolicyInfoes lists every policy, enabled or not, while DLPRules
            // and DLPFlag reflect enabled policies only.
            return new DocumentInfo
            {
                Id = storageItem.Id,
                Name = storageItem.Name,
                Identifier = storageItem.Identifier,
                LastModified = storageItem.LastModified,
                ItemType = storageItem.ItemType,
                Url = storageItem.Url,
                Version = storageItem.Version,
                VersionLabel = storageItem.VersionLabel,
                LatestVersionLabel = response.Versions?.LatestVersionLabel,
                LatestVersionNumber = response.Versions?.LatestVersionNumber ?? 0,
                VersionsCount = storageItem.VersionsCount,
                CreatedBy = storageItem.CreatedBy,
                CreatedDate = response.Attributes?.Created,
                ModifiedBy = response.Attributes?.ModifiedBy,
                ModifiedDate = response.Attributes?.Modified,
                IsCheckedOut = storageItem.IsCheckedOut,
                CheckedOutBy = storageItem.CheckedOutBy,
                SelfCheckedout = storageItem.SelfCheckedout,
                HasAdminPermision = response.Status?.Access?.Administer ?? false,
                HasEditPermision = response.Status?.Access?.Edit ?? false,
                HasSharePermision = response.Status?.Access?.Share ?? false,
                CheckedoutByUserId = response.CheckedOut?.Guid,
                CheckedoutComment = response.CheckedOut?.Comment,
                CheckedoutDate = response.CheckedOut?.When,
                Permissions = response.Permissions?.Acl
                                       .Select(response1 => permissionConverter.Convert(response1, convertParams))
                                       .ToList(),
                ProfileAttributesShort = storageItem.ProfileAttributesShort,
                CabinetId = response.Locations?.Cabinets.FirstOrDefault()?.Guid,
                Versions = storageItem.Versions,
                IsApproved = response.Status?.Approved ?? false,
                IsSigned = response.Status?.Signed ?? false,
                IsArchived = response.Status?.Archived ?? false,
                IsOnHold = response.Status?.Hold ?? false,
                IsEcho = response.Status?.Echo ?? false,
                IsLocked = storageItem.IsLocked,
                LockInfo = response.LockDocument,
                DLPRules = classifications,
                DLPFlag = dlpRulesConverter.ConvertToFlags(classifications),
                EmailInformation = storageItem.EmailInformation,
                RepositoryId = response.Locations?.Repositories?.FirstOrDefault()?.Guid,
                DlpClassificationInfoes = GetDlpEntryFromPolicy(response.DataClassificationInfo),
                DlpPolicyInfoes = response.DlpPolicies?.Policies?.Select(i => GetDlpEntryFromPolicy(i)).ToList(),
                Size = response.Attributes?.Size ?? 0,
                ContentServerSupported = response.Status?.ContentServerSupported ?? false,
                Extension = response.Attributes?.Ext,
                IsDeleted = response.Status?.Deleted ?? false,
                DocumentContainers = documentContainerConverter.Convert(response, convertParams),
                MipPolicyName = mipVersion?.MipPolicyName,
                MipFlag = dlpRulesConverter.ConvertToFlags(mipVersion?.DlpPolicy)
            };
        }

        /// <summary>
        /// Copies a policy entry's id, name and description from its nested DlpPolicy, which must
        /// be present, plus the entry's comment and resolution source; no priority is set.
        /// </summary>
        private DlpEntryInfo GetDlpEntryFromPolicy(V2.DlpPolicyInfo policy)
        {
            return new DlpEntryInfo()
            {
                Id = policy.DlpPolicy.PolicyId,
                Name = policy.DlpPolicy.Name,
                Description = policy.DlpPolicy.Description,
                Comment = policy.Comment,
                ResolutionSource = policy.ResolutionSource
            };
        }

        /// <summary>
        /// Overload for the document's data classification: it returns null when none is present
        /// and, unlike the policy overload, fills Priority from the classification rank.
        /// </summary>
        private DlpEntryInfo GetDlpEntryFromPolicy(V2.DataClassificationInfo classification)
        {
            if (classification == null)
            {
                return null;
            }

            return new DlpEntryInfo()
            {
                Id = classification.DataClassification.ClassificationId,
                Name = classification.DataClassification.Name,
                Priority = classification.DataClassification.Rank,
                Description = classification.DataClassification.Description,
                Comment = classification.Comment,
                ResolutionSource = classification.ResolutionSource
            };
        }
    }
}
