using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Rest.Contracts.Enums.V1;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;

namespace ZentaNor.Client.Extensibility.Helpers
{
    /// <summary>
    /// Provides helper methods for attribute handling.
    /// </summary>
    public class ProfileAttributeDataHelper
    {
        /// <summary>
        ///  Retrieves metadata of a cabinet.
        /// </summary>
        /// <param name="documentsAdapter">The rest adapter used to call the api.</param>
        /// <param name="cabinetId">The id of the cabinet.</param>
        /// <param name="profileAttributes">The collection of the profile attributes.</param>
        /// <param name="forceMarkAttributesAsChanged">If true, the IsInitialValueChangedByUser property of each attribute is marked as true.</param>
        /// <returns>
        ///  NdDirectoryMetadata if the request was successful and a null value otherwise.
        /// </returns>
        public static NdDirectoryMetadata RetrieveCabinetMetaData(IZentaNorAdapter documentsAdapter,
                                                                         string cabinetId,
                                                                         IProfileAttributesCollection profileAttributes,
                                                                         bool forceMarkAttributesAsChanged = false)
        {
            // Needs both a non-blank cabinet id and an attribute collection; otherwise the adapter
            // is not called and null is returned. An empty collection still makes the call.
            if (null != profileAttributes && !string.IsNullOrWhiteSpace(cabinetId))
            {
                List<NdDocumentAttribute> currentProfile = GetDocumentAttributesCollection(profileAttributes);
                OperationResult<NdDirectoryMetadata> cabinetMetadata = documentsAdapter.GetMetadata(cabinetId, currentProfile);
                NdDirectoryMetadata result = cabinetMetadata.ToResult();

                // The flag applies only when the server returned at least one attribute; a null
                // result or an empty list is returned unchanged.
                if (result?.ProfileAttributes?.Any() == true && forceMarkAttributesAsChanged)
                {
                    result.ProfileAttributes.ForEach(i => i.IsInitialValueChangedByUser = true);
                }

                return result;
            }

            return null;
        }

        /// <summary>
        /// Retrieves the profile template of a cabinet.
        /// </summary>
        /// <param name="documentsAdapter">The rest adapter used to call the api.</param>
        /// <param name="cabinetId">The id of the cabinet.</param>
        /// <returns>
        ///  Collection of ProfileTemplates if the request was successful and a null value otherwise. 
        ///  Not null when cabinetId is not empty or null.
        /// </returns>
        public static ICollection<NdProfileTemplate> RetrieveCabinetProfileTemplates(IZentaNorAdapter documentsAdapter,
                                                                                     string cabinetId)
        {
            ICollection<NdProfileTemplate> profileTemplates = null;
            
            if (!string.IsNullOrWhiteSpace(cabinetId))
            {
                var cabinetMetaData = documentsAdapter.GetCabinetMetadata(cabinetId)
                                                      .ToResult();
                profileTemplates = cabinetMetaData?.ProfileTemplates;
            }

            return profileTemplates;
        }

        /// <summary>
        /// Retrieves the recently used profile template for a cabinet.
        /// </summary>
        /// <param name="userSettingsAdapter">The rest adapter used to call the api.</param>
        /// <param name="cabinetId">The id of the cabinet.</param>
        /// <returns>
        /// NdProfileTemplate if the request for the recently used profile template was successful and a null value otherwise.
        /// </returns>
        public static NdProfileTemplate RetrieveCabinetRecentProfileTemplates(IUserSettingsAdapter userSettingsAdapter,
                                                                                     string cabinetId)
        {
            NdProfileTemplate recentProfileTemplate = null;

            if (!string.IsNullOrWhiteSpace(cabinetId))
            {
                recentProfileTemplate = userSettingsAdapter.GetRecentProfileTemplate(cabinetId)
                                               .ToResult();
            }

            return recentProfileTemplate;
        }

        /// <summary>
        /// Merges the current applied profile attributes of the document with the values in the view (call of SaveWithSubVersioning).
        /// </summary>
        /// <param name="documentProfile">The current applied profile attributes.</param>
        /// <param name="profileAttributesToUpdate">The profile attributes with new Values.</param>
        /// <param name="cabinetAttributeDefinition">The cabinet's attribute definitions.</param>
        /// <returns>A merged collection of profile attributes.</returns>
        public static List<NdDocumentAttribute> ParseDocumentProfile(List<ProfileAttribute> documentProfile,
                                                                     List<IProfileAttribute> profileAttributesToUpdate,
                                                                     List<ProfileAttributeDefinition> cabinetAttributeDefinition)
        {
            var mergedProfile = new List<NdDocumentAttribute>();

            // Walks the cabinet definitions, not the input. The merged list therefore has one
            // entry per definition, in definition order, and input attributes the cabinet does not
            // define are dropped. For a defined id, a value from the update wins over the applied
            // one; with duplicate ids, the first match is used.
            foreach (ProfileAttributeDefinition definition in cabinetAttributeDefinition)
            {
                IProfileAttribute changedAttribute = profileAttributesToUpdate.FirstOrDefault(i => i.Id == definition.Id);

                if (null != changedAttribute)
                {
                    // Date handling follows the definition type. In PrepareProfileToUpdate, date
                    // values have already passed the type check, so the cast in
                    // GetNdDocumentAttribute holds.
                    NdDocumentAttribute documentAttribute = GetNdDocumentAttribute(changedAttribute,
                                                                                   definition.Type == NdAttributeType.Date);
                    mergedProfile.Add(documentAttribute);
                }
                else
                {
                    ProfileAttribute appliedAttribute = documentProfile.FirstOrDefault(i => i.Id == definition.Id);
                    mergedProfile.Add(appliedAttribute.ToNdDocumentAttribute(true));
                }
            }

            return mergedProfile;
        }

        /// <summary>
        /// Checks the current applied profile attributes of the document with the values in the view model(call of SaveWithSubVersioning).
        /// </summary>
        /// <param name="documentsAdapter">The rest adapter used to call the api.</param>
        /// <param name="viewModelFactory">The view model factory.</param>
        /// <param name="populateResultAction">An action which will be invoked if any attribute is invalid.</param>
        /// <param name="documentProfile">The current applied profile attributes.</param>
        /// <param name="profileAttributesToUpdate">The profile attributes with new Values.</param>
        /// <param name="cabinetAttributeDefinition">The cabinet's attribute definitions.</param>
        /// <param name="documentId">The document id.</param>
        /// <param name="cabinetId">The cabinet id.</param>
        /// <param name="allowClosedAttributes">Boolean value to use within view model.</param>
        /// <returns>
        /// Null if at least one attribute value was invalid. Otherwise the merged profile of the current attributes applied to the document
        /// and the new values.
        /// </returns>
        public static List<ProfileAttribute> PrepareProfileToUpdate(IZentaNorAdapter documentsAdapter,
                                                                    ViewModelFactory viewModelFactory,
                                                                    Action<ExtensibilityResult, string, IProfileAttributesCollection> populateResultAction,
                                                                    List<ProfileAttribute> documentProfile,
                                                                    IProfileAttributesCollection profileAttributesToUpdate,
                                                                    List<ProfileAttributeDefinition> cabinetAttributeDefinition,
                                                                    string cabinetId,
                                                                    string documentId,
                                                                    bool allowClosedAttributes)
        {
            // Undefined ids are removed first because the type check reads the matching definition
            // and needs it to exist.
            List<IProfileAttribute> cabinetDefinedAttributes = GetCabinetDefinedAttributes(profileAttributesToUpdate, cabinetAttributeDefinition);

            if (!cabinetDefinedAttributes.Any())
            {
                populateResultAction(ExtensibilityResult.FailInvalidAttributes, documentId, null);

                return null;
            }

            // Drops attributes whose definition is Date but whose value is not a DateTime; other
            // types accept any value.
            List<IProfileAttribute> attributesWithValidValueType = GetAttributesWithValidValueType(cabinetDefinedAttributes,
                                                                                                   cabinetAttributeDefinition);

            if (!attributesWithValidValueType.Any())
            {
                populateResultAction(ExtensibilityResult.FailInvalidAttributes, documentId, null);

                return null;
            }

            List<NdDocumentAttribute> newProfile = ParseDocumentProfile(documentProfile,
                                                                        attributesWithValidValueType,
                                                                        cabinetAttributeDefinition);
            // The server validates the merged profile. A null answer counts as invalid attributes,
            // and no attribute list is reported back.
            NdDirectoryMetadata webServiceResult = documentsAdapter.GetMetadata(cabinetId, newProfile)
                                                                   .ToResult();

            if (null == webServiceResult)
            {
                populateResultAction(ExtensibilityResult.FailInvalidAttributes, documentId, null);

                return null;
            }

            List<ProfileAttributeViewModel> profileAttributeViewModels = webServiceResult.ProfileAttributes
                                                                                         .ConvertAll(a => viewModelFactory
                                                                                                         .CreateProfileAttributeViewModel(a,
                                                                                                                                          includeClosedItems: allowClosedAttributes));
           
            // Runs before the validity check and before GetLogicalValidAttributes reads
            // ParentViewModel.
            ProfileAttributesHelper.ResolveLinkedAttributes(profileAttributeViewModels);

            var invalidProfiles = profileAttributeViewModels.Where(i => !i.IsValid)
                                                            .ToList();
            // Fails when any input was dropped for its value type, even if the server accepts the
            // rest. Example: three defined attributes, one Date attribute given a string. Two pass
            // the type check, 3 != 2, so FailInvalidAttributes is reported with those two, minus
            // any the server marks invalid.
            if (cabinetDefinedAttributes.Count != attributesWithValidValueType.Count || invalidProfiles.Any())
            {
                List<IProfileAttribute> logicalValidAttributes = GetLogicalValidAttributes(attributesWithValidValueType,
                                                                                           invalidProfiles);

                populateResultAction(ExtensibilityResult.FailInvalidAttributes, documentId, Common.Contracts.ProfileAttributeHelper.ToExtensibilityProfileAttributes(logicalValidAttributes));

                return null;
            }

            // On success, the server's profile is returned, not the merged input.
            return webServiceResult.ProfileAttributes;
        }

        /// <summary>
        /// Get the updated profile of a document.
        /// </summary>
        /// <param name="documentsAdapter">The rest adapter used to call the api.</param>
        /// <param name="documentId">The document id to check.</param>
        /// <param name="appliedProfile">The profile attributes merged with the settings from ZentaNor.</param>
        /// <returns>The current profile from ZentaNor; if the request fails, the applied attributes will be returned.</returns>
        public static IProfileAttributesCollection GetUpdatedDocumentProfile(IZentaNorAdapter documentsAdapter,
                                                                             string documentId,
                                                                             List<ProfileAttribute> appliedProfile)
        {
            DocumentInfo documentInfo = documentsAdapter.GetDocumentInfo(documentId,
                                                                         optionalAttributes: OptionalAttributesHolder
                                                                                            .ExtensibilityServiceGetDocumentInfo)
                                                        .ToResult();

            // Falls back to the applied profile when the document info request gives no result.
            return null == documentInfo ? appliedProfile.ToExtensibilityProfileAttributes() : 
                                          documentInfo.ProfileAttributes.ToExtensibilityProfileAttributes();
        }

        /// <summary>
        /// Converts NdProfileAttributes to NdDocumentAttributes.
        /// </summary>
        /// <param name="attributes">The current attributes.</param>
        /// <returns>Collection of NdDocumentAttributeCollection.</returns>
        public static List<NdDocumentAttribute> GetDocumentAttributesCollection(IProfileAttributesCollection attributes)
        {
            var resultList = new List<NdDocumentAttribute>();

            foreach (IProfileAttribute attribute in attributes)
            {
                // No definitions are available here, so a date is recognized only by its runtime
                // type; a date sent as a string goes out as a plain value.
                NdDocumentAttribute documentAttribute = GetNdDocumentAttribute(attribute, attribute.Value is DateTime);
                resultList.Add(documentAttribute);
            }

            return resultList;
        }

        /// <summary>
        /// Filters the input attributes by those which are validated by ZentaNor.
        /// </summary>
        /// <param name="profileAttributes">The input attributes.</param>
        /// <param name="invalidAttributeViewModel">ViewModel with validationinformation provided from ZentaNor.</param>
        /// <returns>Attribute collection.</returns>
        private static List<IProfileAttribute> GetLogicalValidAttributes(List<IProfileAttribute> profileAttributes,
                                                                         List<ProfileAttributeViewModel> invalidAttributeViewModel)
        {
            var invalidAttributeIds = new List<int>();

            // An invalid child that the caller did not supply is charged to its supplied parent.
            // Example: the caller sends parent 10 and the server returns linked child 11 as
            // invalid. 11 is not among the inputs but 10 is, so 10 is excluded too and not
            // reported as valid.
            foreach (ProfileAttributeViewModel viewModel in invalidAttributeViewModel)
            {
                invalidAttributeIds.Add(viewModel.Model.Id);

                var parentViewModel = viewModel.ParentViewModel;
                if (null != parentViewModel && profileAttributes.Any(i => i.Id == parentViewModel.Model.Id) &&
                   profileAttributes.All(i => i.Id != viewModel.Model.Id))
                {
                    invalidAttributeIds.Add(parentViewModel.Model.Id);
                }
            }

            var validAttributes = profileAttributes.Where(i => !invalidAttributeIds.Contains(i.Id))
                                                              .ToList();

            return validAttributes;
        }

        /// <summary>
        /// Filters all attributes by those which are defined within ZentaNor.
        /// </summary>
        /// <param name="profileAttributes">The attribut to filter.</param>
        /// <param name="cabinetAttributeDefinition">The attribute definitions within ZentaNor</param>
        /// <returns>Collection of IProfileAttribute.</returns>
        private static List<IProfileAttribute> GetCabinetDefinedAttributes(IProfileAttributesCollection profileAttributes,
                                                                           List<ProfileAttributeDefinition> cabinetAttributeDefinition)
        {
            var attributes = new List<IProfileAttribute>();

            foreach (IProfileAttribute attribute in profileAttributes)
            {
                if (null != cabinetAttributeDefinition.FirstOrDefault(i => i.Id == attribute.Id))
                {
                    attributes.Add(attribute);
                }
            }

            return attributes;
        }

        /// <summary>
        /// Filters all attributes by those which are the right type.
        /// </summary>
        /// <param name="profileAttributes">The attribut to filter.</param>
        /// <param name="cabinetAttributeDefinition">The attribute definitions within ZentaNor</param>
        /// <returns>Collection of IProfileAttribute.</returns>
        private static List<IProfileAttribute> GetAttributesWithValidValueType(List<IProfileAttribute> profileAttributes, 
                                                                               List<ProfileAttributeDefinition> cabinetAttributeDefinition)
        {
            var attributes = new List<IProfileAttribute>(); 

            foreach (IProfileAttribute attribute in profileAttributes)
            {
                ProfileAttributeDefinition definition = cabinetAttributeDefinition.FirstOrDefault(i => i.Id == attribute.Id);
                if (AttributeValueHasValidType(attribute, definition))
                {
                    attributes.Add(attribute);
                }
            }

            return attributes;
        }

        /// <summary>
        /// Check whether the value type of an attribute value is valid according to the attribut type.
        /// </summary>
        /// <param name="attribute">The attribute to check.</param>
        /// <param name="definition">The attribute definition within ZentaNor</param>
        /// <returns>True/false.</returns>
        private static bool AttributeValueHasValidType(IProfileAttribute attribute, ProfileAttributeDefinition definition)
        {
            // Non-date definitions accept any value, including null. The definition must be
            // non-null, which the defined-attribute filter, run first, ensures.
            return definition.Type != NdAttributeType.Date || attribute.Value is DateTime;
        }

        /// <summary>
        /// Creates a new Document Attribute with the given Attribut info.
        /// </summary>
        /// <param name="attribute">Profile attribute with all necessary information.</param>
        /// <param name="isDateAttribute">Flag which contains whether the attribute is a date attribute.</param>
        /// <returns>The attribute.</returns>
        private static NdDocumentAttribute GetNdDocumentAttribute(IProfileAttribute attribute, bool isDateAttribute)
        {
            var documentAttribute = new NdDocumentAttribute
            {
                Id = attribute.Id,
                Description = attribute.Name
            };

            // The cast throws for a non-DateTime value. Both callers pass true only after the
            // value was checked to be a DateTime, directly or through AttributeValueHasValidType.
            if (isDateAttribute)
            {
                documentAttribute.DateValue = (DateTime)attribute.Value;
            }
            else
            {
                // A null value stays null; any other value is sent as its ToString result.
                documentAttribute.Value = attribute.Value?.ToString();
            }

            return documentAttribute;
        }  
    }
}
