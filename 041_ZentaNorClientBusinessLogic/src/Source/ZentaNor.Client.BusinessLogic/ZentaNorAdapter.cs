/*
 * Assembles directory metadata for a cabinet by pairing each profile attribute definition with the
 * matching document attribute and, when requested, its lookup items. GetMetadataImpl is the entry
 * path: it loads the definitions, can split multi-value strings, can fill gaps from the cabinet's
 * email defaults, and then builds either plainly or with defaulting chains. Several steps change
 * the caller's attribute list in place, filling Values and appending defaulted attributes, so
 * later steps see those changes. The public members resolve item and cabinet info by chaining
 * operation results.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Web;

using DecoratorAddin.Attributes;

using ZentaNor.Client.BusinessLogic.Converters;
using ZentaNor.Client.BusinessLogic.Converters.Interfaces;
using ZentaNor.Decorators.Contract;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.Converters;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Models;

using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Enums.V1;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using StorageItemInfo = ZentaNor.Client.Common.Contracts.Models.StorageItemInfo;
using ProfileAttributeDefinition = ZentaNor.Client.Common.Contracts.Models.ProfileAttributeDefinition;
using CabinetInfo = ZentaNor.Client.Common.Contracts.Models.CabinetInfo;
using StorageItemType = ZentaNor.Client.Common.Contracts.Models.StorageItemType;
using NdDirectoryMetadata = ZentaNor.Client.Common.Contracts.Models.NdDirectoryMetadata;
using ProfileAttribute = ZentaNor.Client.Common.Contracts.Models.ProfileAttribute;
using LookupItem = ZentaNor.Client.Common.Contracts.Models.LookupItem;

namespace ZentaNor.Client.BusinessLogic
{
    public partial class ZentaNorAdapter : IZentaNorAdapter, ICacheControl
    {
        /// <summary>
        /// Walks defaulting chains breadth-first. Roots are definitions with DefaultSourceId &lt;=
        /// 0. When a built attribute's first lookup item carries a Defaulting text, every
        /// definition whose DefaultSourceId equals that attribute's Id gets a synthetic attribute
        /// with that text and joins the next round. Example: A is a root and B.DefaultSourceId ==
        /// A.Id; if A's lookup yields Defaulting "X", then {Id = B.Id, Value = "X"} is appended and
        /// B is built in round two. Any failure aborts the whole build.
        /// </summary>
        private OperationResult<NdDirectoryMetadata> BuildProfileAttributesWithLoadingDefaultedValues(CabinetInfo cabinetInfo, List<ProfileAttributeDefinition> definitionsAttributes, List<NdDocumentAttribute> attributes, bool loadLookupValues = true)
        {
            var result = new NdDirectoryMetadata
            {
                CabinetId = cabinetInfo.Id,
                ProfileAttributes = new List<ProfileAttribute>()
            };

            List< ProfileAttributeDefinition > attributesInDefaultingChains = definitionsAttributes.Where(a => a.DefaultSourceId <= 0).ToList();
            while (attributesInDefaultingChains.Any())
            {
                var nextLevelDefinedAttributes = new List<ProfileAttributeDefinition>();
                foreach (var attributeInDefaultingChains in attributesInDefaultingChains)
                {
                    OperationResult<ProfileAttribute> profileAttributeResult = this.BuildProfileAttribute(attributeInDefaultingChains, attributes, cabinetInfo.RepositoryId, loadLookupValues);
                    if (!profileAttributeResult.IsSuccessful)
                    {
                        return profileAttributeResult.ToEmptyResult<NdDirectoryMetadata>();
                    }
                    result.ProfileAttributes.Add(profileAttributeResult.Result);

                    var firstLookupValue = profileAttributeResult.Result.LookupValues?.FirstOrDefault();

                    if (firstLookupValue != null && !string.IsNullOrWhiteSpace(firstLookupValue.Defaulting))
                    {
                        // These appends change the caller's list. BuildProfileAttribute takes the
                        // first attribute with a matching Id, so a value already present for B
                        // still wins over the appended default.
                        List < ProfileAttributeDefinition > defaultingDefinitions = definitionsAttributes.Where(a => a.DefaultSourceId == attributeInDefaultingChains.Id).ToList
                            ();
                        attributes.AddRange(defaultingDefinitions.Select(
                            definition => new NdDocumentAttribute
                            {
                                Value = firstLookupValue.Defaulting,
                                Id = definition.Id
                            }));

                        nextLevelDefinedAttributes.AddRange(defaultingDefinitions);
                    }
                }

                // The loop ends once a round adds no new definitions.
                attributesInDefaultingChains = nextLevelDefinedAttributes;
            }

            // Definitions not reached from a root are built here. No loadLookupValues is passed,
            // so they use the default of true.
            foreach (var attributesDefinition in definitionsAttributes.Where(d => !result.ProfileAttributes.Any(p => p.Definition == d)).ToList())
            {
                OperationResult<ProfileAttribute> profileAttributeResult = this.BuildProfileAttribute(attributesDefinition, attributes, cabinetInfo.RepositoryId);
                if (!profileAttributeResult.IsSuccessful)
                {
                    return profileAttributeResult.ToEmptyResult<NdDirectoryMetadata>();
                }
                result.ProfileAttributes.Add(profileAttributeResult.Result);
            }

            // Chain processing adds attributes out of order, so they are re-sorted to match the
            // order of the definitions list.
            result.ProfileAttributes = result.ProfileAttributes.OrderBy(d => definitionsAttributes.IndexOf(d.Definition)).ToList();
            return result.ToOperationResult();
        }

        /// <summary>
        /// Pairs a definition with its attribute by Id. Lookup items are fetched only when loading
        /// is requested and the definition both uses a lookup and shows it. A linked attribute,
        /// found by LinkedId, supplies the lookup key.
        /// </summary>
        private OperationResult<ProfileAttribute> BuildProfileAttribute(ProfileAttributeDefinition definition, List<NdDocumentAttribute> attributes, string repositoryId, bool loadLookupValues = true, CancellationToken token = default)
        {
            var attribute = attributes.FirstOrDefault(i => i.Id == definition.Id);
            var lookupRelation = definition.UseLookup ? attributes.FirstOrDefault(a => a.Id == definition.LinkedId) : null;
            var attributeType = definition.Type;

            OperationResult<LookupItem> lookupResult = OperationResult.Successful<LookupItem>();
            var lookupItems = new List<LookupItem>();
            if (loadLookupValues && definition.UseLookup && definition.IsLookupVisible)
            {
                string key = null;
                if (lookupRelation != null)
                {
                    // Fills Values from the single Value on the shared attribute object, so the
                    // change persists beyond this call.
                    if (lookupRelation.Values == null) lookupRelation.Values = new List<string> { lookupRelation.Value };
                    // A blank first value gives a null key, meaning the lookup is done without a
                    // parent.
                    key = string.IsNullOrWhiteSpace(lookupRelation.Values.FirstOrDefault()) ? null : lookupRelation.Values.First();
                }

                if (attribute != null)
                {
                    if (attribute.Values == null) attribute.Values = new List<string> { attribute.Value };

                    foreach (var value in attribute.Values)
                    {
                        // One lookup per value. NotFound is tolerated and that value is skipped;
                        // any other failure stops the build.
                        lookupResult = this.GetLookupItem(repositoryId, definition.Id, key, value, token);
                        if (!lookupResult.IsSuccessful && lookupResult.Status != OperationStatus.NotFound)
                        {
                            return lookupResult.ToEmptyResult<ProfileAttribute>();
                        }

                        if (lookupResult.HasResult) lookupItems.Add(lookupResult.Result);
                    }
                }
            }

            return OperationResult.Successful(new ProfileAttribute
            {
                Id = definition.Id,
                Value = attribute.NullCheck(
                    i => attributeType != NdAttributeType.Date ? attribute.Values.NullCheck(j => string.Join("; ", j.Select(value => definition.AllowMultipleValues && value?.Contains(";") == true ? "{" + value + "}" : value)), attribute.Value) : i.DateValue.ToString(CultureInfo.InvariantCulture), null),
                LookupValues = lookupItems,
                Definition = definition,
                RepositoryId = repositoryId
            });
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private CancellationToken ObtainCancellationToken(string operationId)
        {
            // With no operation id or no current WCF cancellation context, a token that can never
            // be cancelled is returned.
            return string.IsNullOrEmpty(operationId) || WcfCancellationContext.Current == null
                ? new CancellationToken()
                : WcfCancellationContext.Current.ObtainCancellationToken(operationId);
        }

        /// <summary>
        /// Вычитать атрибуты профиля расположения
        /// </summary>
        /// <param name="locationInfo">Расположение у которого необходимо найти профиль</param>
        /// <returns>Атрибуты найденного профиля</returns>
        private OperationResult<List<NdDocumentAttribute>> RetrieveLocationProfile(StorageItemInfo locationInfo)
        {
            // Cabinets are skipped; only folders and other items are asked for their profile
            // attributes.
            if (!StorageItemTypeHelper.IsCabinet(locationInfo.ItemType))
            {
                var infoFolderResult = this.GetItemInfo(locationInfo.Id, locationInfo.ItemType);
                // When the item has no attributes, or the lookup fails, control falls through to a
                // successful result that carries no list.
                if (infoFolderResult.HasResult && infoFolderResult.Result.Attributes.Any()) 
                    return infoFolderResult.WithResult(infoFolderResult.Result.Attributes); 
            }

            return OperationResult.Successful<List<NdDocumentAttribute>>();
        }

        /// <summary>
        /// Метод ставит полю <see cref="NdDocumentAttribute.Values"/> значения с учетом <see cref="ProfileAttributeDefinition.UseLookup"/> и *<see cref="ProfileAttributeDefinition.IsLookupVisible"/>
        /// </summary>
        /// <param name="definitions">Профиль с определением атрибутов</param>
        private void ParseSingleValueAttributesToMultiValues(List<NdDocumentAttribute> attributes, IEnumerable<ProfileAttributeDefinition> definitions)
        {
            foreach (var attribute in attributes)
            {
                var definition = definitions.FirstOrDefault(definition => definition.Id == attribute.Id);
                // Only lookup-backed, visible, multi-value definitions with a non-blank Value are
                // split. Attributes with no matching definition keep their Values unchanged.
                if (definition?.UseLookup == true && definition?.IsLookupVisible == true && definition?.AllowMultipleValues == true && !string.IsNullOrWhiteSpace(attribute.Value))
                    attribute.Values = attribute.Value.DivideToValues(false);
            }
        }

        /// <summary>
        /// A blank cabinetId gives success with no metadata. The order matters: the definitions
        /// drive both the optional split and the email merge, and the cabinet info must load before
        /// the final build. The build then takes one of two paths, with defaulting chains or
        /// without.
        /// </summary>
        private OperationResult<NdDirectoryMetadata> GetMetadataImpl(string cabinetId, List<NdDocumentAttribute> attributes, bool useDefaultEmailProfile = false, bool splitAttributeValueToMultiValues = false, bool loadDefaultings = false, bool loadLookupValues = true, CancellationToken token = default)
        {
            if (string.IsNullOrWhiteSpace(cabinetId))
                return OperationResult.Successful<NdDirectoryMetadata>();

            attributes = attributes ?? new List<NdDocumentAttribute>();

            OperationResult<List<ProfileAttributeDefinition>> definitionsAttributesResult = cabinetId.NullCheck(_ => this.GetCabinetAttributes(cabinetId, token), null);
            if (!definitionsAttributesResult.IsSuccessful)  return definitionsAttributesResult.ToEmptyResult<NdDirectoryMetadata>();

            // Splitting runs before the email merge and the build, so both see the divided Values.
            if (splitAttributeValueToMultiValues && attributes != null && attributes.Any())  this.ParseSingleValueAttributesToMultiValues(attributes, definitionsAttributesResult.Result);

            OperationResult<CabinetInfo> cabinetInfoResult = this.GetCabinetInfoImpl(cabinetId, token);
            if (!cabinetInfoResult.IsSuccessful) return cabinetInfoResult.ToEmptyResult<NdDirectoryMetadata>();

            if (useDefaultEmailProfile)
            {
                var settingsResult = this.GetCabinetSettings(cabinetId);
                if (!settingsResult.IsSuccessful) return settingsResult.ToEmptyResult<NdDirectoryMetadata>();
                // Email defaults come from the cabinet settings and fill in only what the
                // container attributes leave empty.
                IEnumerable<NdDocumentAttribute> emailAttributes = settingsResult.Result.EmailSettings.EmailDefaultAttributes;
                attributes = this.BuildEmailProfileAttributes(definitionsAttributesResult.Result, attributes, emailAttributes.NullCheck(i => i.ToList(), new List<NdDocumentAttribute>()));
            }

            return loadDefaultings
                ? BuildProfileAttributesWithLoadingDefaultedValues(cabinetInfoResult.Result, definitionsAttributesResult.Result.ToList(), attributes, loadLookupValues)
                : this.BuildProfileAttributes(cabinetInfoResult.Result, definitionsAttributesResult.Result, attributes, loadLookupValues, token);
        }

        /// <summary>
        /// Produces one attribute per definition, in definition order. A container attribute is
        /// kept when it is a date or has a non-empty Value; otherwise the email default is used,
        /// except for dates. Attributes that match no definition are dropped.
        /// </summary>
        private List<NdDocumentAttribute> BuildEmailProfileAttributes(IEnumerable<ProfileAttributeDefinition> definitionsAttributes, List<NdDocumentAttribute> containerAttributes, List<NdDocumentAttribute> emailAttributes)
        {
            var processAttributes = new List<NdDocumentAttribute>();
            foreach (var definition in definitionsAttributes)
            {
                var attribute = containerAttributes.FirstOrDefault(attribute => attribute.Id == definition.Id);
                if (attribute != null && (definition.Type == NdAttributeType.Date || !string.IsNullOrEmpty(attribute.Value)))
                {
                    processAttributes.Add(attribute);
                }
                else
                {
                    var emailAttribute = emailAttributes.FirstOrDefault(attribute => attribute.Id == definition.Id);
                    if (emailAttribute != null && definition.Type != NdAttributeType.Date)
                    {
                        processAttributes.Add(emailAttribute);
                    }
                }
            }

            return processAttributes;
        }
        


        /// <summary>
        /// Only the first entry of the recent list is compared, so this tells whether the workspace
        /// is the most recent one, not merely present in the list.
        /// </summary>
        private bool CheckIfWorkspaceIsRecent(string cabinetId, string workspaceId, CancellationToken token = default)
        {
            var recentResult = this.GetRecentWorkspacesImpl(cabinetId, token);
            return recentResult.HasResult && recentResult.Result.FirstOrDefault().NullCheck(i => i.Id == workspaceId, false);
        }

        /// <summary>
        /// Standard attributes form the base info, and custom attributes become its short profile
        /// attributes.
        /// </summary>
        private StorageItemInfo CreateStorageItemInfoWithAttributes(NdContentItemWithAttributes attribute)
        {
            var storageItemInfo = CreateStorageItemInfo(attribute.StandardAttributes);
            AddProfileAttributesShort(storageItemInfo, attribute.CustomAttributes);
            return storageItemInfo;
        }

        private void AddProfileAttributesShort(StorageItemInfo storageItemInfo, IEnumerable<NdDocumentAttribute> profileAttributeDTOs)
        {
            // A null collection leaves ProfileAttributesShort unchanged rather than setting it
            // empty.
            if (profileAttributeDTOs != null)
                storageItemInfo.ProfileAttributesShort =
                    profileAttributeDTOs.Select(GenerateProfileAttributeShortFromNdDocumentAttribute).ToList();
        }

        /// <summary>
        /// Resolves a cabinet id: a cabinet uses its own Id, and any other item uses the owner
        /// cabinet from its item info. That id is then matched against the user's cabinets.
        /// SingleOrDefault gives null when the id is not found and throws if it occurs more than
        /// once.
        /// </summary>
        public OperationResult<CabinetInfo> GetStorageItemCabinetInfo(StorageItemInfo storageItem)
        {
            return OperationResultExtensions.ContinueWith(
                StorageItemTypeHelper.IsCabinet(storageItem.ItemType)
                    ? OperationResult.Successful(storageItem.Id)
                    : this.GetItemInfo(storageItem.Id, storageItem.ItemType).ContinueWith(
                        itemInfo => itemInfo.OwnerInfo.Cabinet),
                cabinetId => this.GetUserCabinets().ContinueWith(
                    cabinets => cabinets.SingleOrDefault(c => c.Id == cabinetId)));
        }
        

        /// <summary>
        /// Shares GetItemInfoInternal with GetStorageItemInfo; only the converter that shapes the
        /// result differs.
        /// </summary>
        public OperationResult<NdDocumentInformation> GetItemInfo(string id, StorageItemType storageItemType)
        {
            return this.GetItemInfoInternal(id, storageItemType, this.ndDocumentInformationConverter);
        }

        public OperationResult<StorageItemInfo> GetStorageItemInfo(string id, StorageItemType storageItemType)
        {
            return this.GetItemInfoInternal(id, storageItemType, this.storageItemInfoConverter);
        }
    }
}
