/*
 * Maps REST API data for a document store into client-side models. The code serializes values to
 * JSON and turns profile attributes into the wire attribute format and back. It also fills
 * StorageItemInfo and DocumentInfo from document stat and information records, builds attribute
 * definitions for a cabinet, splits a paged content list into a skip token plus items, and drops a
 * cached document info result. Services and converters arrive through the constructor and sit in
 * read-only fields, so an instance holds no mutable state of its own. CreateStorageItemInfo and
 * CreateDocumentInfoFrom both go through FillStorageItemInfoFrom, so a change to that mapping
 * affects both results. GetCabinetAttributes joins a cabinet lookup with a membership lookup, and
 * GetJsonDate depends on the date settings chosen in GetJsonString.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;

using DecoratorAddin;
using DecoratorAddin.Attributes;

using ZentaNor.Client.BusinessLogic.ProfileAttributes;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Decorators.Caching;
using ZentaNor.Decorators.Contract;
using ZentaNor.Rest.Contracts.Controllers;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.Rest.Infrastructure.Helpers.Interfaces;

using Newtonsoft.Json;

namespace ZentaNor.Client.BusinessLogic
{
    [Aspect(Decorators = new[] { typeof(IOperationErrorDecorator) }, ReturnTypes = new[] { typeof(OperationResult) }, AspectPriority = 1)]
    [Aspect(Decorators = new[] { typeof(IRefreshTokenDecorator) }, ReturnTypes = new[] { typeof(OperationResult) }, AspectPriority = 2)]

    /// <summary>
    /// A class containing helper methods for modify the documents.
    /// </summary>
    public partial class ZentaNorAdapter : IZentaNorAdapter, ICacheControl
    {
        // Composite format string: {0} takes a host and {1} a document id.
        private const string DocumentUrl = "https://{0}/neWeb2/goId.aspx?id={1}";

        // Query-string key read from a relative Next string in GetItemsWithSkipToken; for example,
        // a Next of "?$skiptoken=abc" yields "abc".
        private const string SkipToken = "$skiptoken";

        private const int LookupDefaultPageSize = 1000;

#region Operation keys
        private const string GetContainerContentOperationKey = "GetContent";
        private const string GetWorkspaceContentOperationKey = "GetWorkspaceContent";
        private const string GetUserHomePageOperationKey = "GetUserHomePage";
        private const string GetUserHomePageSectionInfoKey = "SectionInfo";
#endregion

        private const string RecentWorkspacesItemId = "RecentWorkspaces";
        private const string FavoriteWorkspacesItemId = "FavoriteWorkspaces";

        /// <summary>
        /// Maximum count of records in Lookup tables.
        /// </summary>
        private const int MaxLookupSize = 50;

        /// <summary>
        /// Constants for building right id of attribute
        /// </summary>
        private const int AttributeIdentifierShift = 1000;

        /// <summary>
        /// Copy document index priority in Index.
        /// </summary>
        private const int CopyDocumentIndexPriority = 100;

        private readonly IHostSettingsProvider hostSettingsProvider;

        private readonly IExceptionLogger exceptionLogger;

        private readonly ICacheSettings cacheSettings;

        // Entry point for REST calls; InvalidateDocumentInfoFromCache uses it to describe the V2
        // Document Info call whose cached result it drops.
        private readonly IRestApiFacade restApiFacade;

        // Fully qualified because the type comes from the decorators caching namespace; here it
        // only drops cached OperationResult<DocumentModel> entries.
        private readonly ZentaNor.Decorators.Caching.ICacheManager cacheManager;

        private readonly ITaskFactoryHelper taskFactoryHelper;

        private readonly IDateTimeHelper dateTimeHelper;

        private readonly Common.Contracts.Interfaces.Converters.IListViewResponseConverter<IEnumerable<StorageItemInfo>> storageItemConverter;

        private readonly ILookupItemConverter lookupItemConverter;

        private readonly IFilterExtensionsHelper filterExtensionsHelper;

        private readonly Common.Contracts.Interfaces.Converters.IDlpConverter dlpConverter;

        private readonly Common.Contracts.Interfaces.Converters.IResponseConverter<ZentaNor.Rest.Contracts.Models.V1.NdVersionList, ZentaNor.Rest.Contracts.Models.V2.DocumentModel> versionsConverter;

        private readonly Common.Contracts.Interfaces.Converters.IResponseConverter<List<DocumentContainer>, ZentaNor.Rest.Contracts.Models.V2.DocumentModel> documentContainersConverter;
        private readonly Common.Contracts.Interfaces.Converters.IResponseConverter<DocumentInfo, ZentaNor.Rest.Contracts.Models.V2.DocumentModel> documentConverter;

        private readonly Common.Contracts.Interfaces.Converters.IResponseConverter<ZentaNor.Rest.Contracts.Models.V1.NdDocumentInformation, ZentaNor.Rest.Contracts.Models.V2.DocumentModel> ndDocumentInformationConverter;

        private readonly Common.Contracts.Interfaces.Converters.IResponseConverter<ItemPermissionsInfo, ZentaNor.Rest.Contracts.Models.V2.DocumentModel> itemPermissionsInfoConverter;

        // ItemPermissionsInfo is the first type argument both here and in
        // itemPermissionsInfoConverter, paired with AclInheritanceResponse here and DocumentModel
        // there, so the two are separate dependencies that must not be swapped.
        private readonly Common.Contracts.Interfaces.Converters.IResponseConverter<ItemPermissionsInfo, ZentaNor.Rest.Contracts.Models.V2.AclInheritanceResponse> containerDefaultACLConverter;

        private readonly Common.Contracts.Interfaces.Converters.IResponseConverter<LocationsTree, ZentaNor.Rest.Contracts.Models.V2.DocumentModel> locationsTreeConverter;

        private readonly Common.Contracts.Interfaces.Converters.IResponseConverter<List<RecentLocationStorageInfo>, ZentaNor.Rest.Contracts.Models.V2.ListViewResponse> recentLocationsConverter;

        private readonly Common.Contracts.Interfaces.Converters.IResponseConverter<StorageItemInfo, ZentaNor.Rest.Contracts.Models.V2.DocumentModel> storageItemInfoConverter;

        /// <summary>
        /// Initializes a new instance of the <see cref="ZentaNorAdapter"/> class.
        /// </summary>
        /// <param name="hostSettingsProvider">Instance of <see cref="IHostSettingsProvider" />.</param>
        /// <param name="cacheManager">Instance of <see cref="ZentaNor.Decorators.Caching.ICacheManager" />.</param>
        /// <param name="exceptionLogger">Instance of <see cref="IExceptionLogger" />.</param>
        /// <param name="cacheSettings">Instance of <see cref="ICacheSettings" />.</param>
        /// <param name="restApiFacade">Instance of <see cref="IRestApiFacade" />.</param>
        /// <param name="storageItemConverter">Instance of <see cref="Common.Contracts.Interfaces.Converters.IListViewResponseConverter{TOut}" />.</param>
        /// <param name="lookupItemConverter">Instance of <see cref="ILookupItemConverter" />.</param>
        /// <param name="filterExtensionsHelper">Instance of <see cref="IFilterExtensionsHelper" />.</param>
        /// <param name="taskFactoryHelper">Instance of <see cref="ITaskFactoryHelper" />.</param>
        /// <param name="dateTimeHelper">Instance of <see cref="IDateTimeHelper" />.</param>
        public ZentaNorAdapter(
            IHostSettingsProvider hostSettingsProvider,
            ZentaNor.Decorators.Caching.ICacheManager cacheManager,
            IExceptionLogger exceptionLogger,
            ICacheSettings cacheSettings,
            IRestApiFacade restApiFacade,
            Common.Contracts.Interfaces.Converters.IListViewResponseConverter<IEnumerable<StorageItemInfo>> storageItemConverter,
            ZentaNor.Client.BusinessLogic.ProfileAttributes.ILookupItemConverter lookupItemConverter,
            ZentaNor.Rest.Infrastructure.Helpers.Interfaces.IFilterExtensionsHelper filterExtensionsHelper,
            ITaskFactoryHelper taskFactoryHelper,
            IDateTimeHelper dateTimeHelper,
            ZentaNor.Client.Common.Contracts.Interfaces.Converters.IDlpConverter dlpConverter,
            Common.Contracts.Interfaces.Converters.IResponseConverter<DocumentInfo, ZentaNor.Rest.Contracts.Models.V2.DocumentModel> documentConverter,
            Common.Contracts.Interfaces.Converters.IResponseConverter<ZentaNor.Rest.Contracts.Models.V1.NdVersionList, ZentaNor.Rest.Contracts.Models.V2.DocumentModel> versionsConverter,
            Common.Contracts.Interfaces.Converters.IResponseConverter<ZentaNor.Rest.Contracts.Models.V1.NdDocumentInformation, ZentaNor.Rest.Contracts.Models.V2.DocumentModel> ndDocumentInformationConverter,
            Common.Contracts.Interfaces.Converters.IResponseConverter<List<DocumentContainer>, ZentaNor.Rest.Contracts.Models.V2.DocumentModel> documentContainersConverter,
            Common.Contracts.Interfaces.Converters.IResponseConverter<ItemPermissionsInfo, ZentaNor.Rest.Contracts.Models.V2.DocumentModel> itemPermissionsInfoConverter,
            Common.Contracts.Interfaces.Converters.IResponseConverter<LocationsTree, ZentaNor.Rest.Contracts.Models.V2.DocumentModel> locationsTreeConverter,
            Common.Contracts.Interfaces.Converters.IResponseConverter<List<RecentLocationStorageInfo>, ZentaNor.Rest.Contracts.Models.V2.ListViewResponse> recentLocationsConverter,
            Common.Contracts.Interfaces.Converters.IResponseConverter<ItemPermissionsInfo, ZentaNor.Rest.Contracts.Models.V2.AclInheritanceResponse> containerDefaultAclConverter,
            ZentaNor.Client.Common.Contracts.Interfaces.Converters.IResponseConverter<StorageItemInfo, ZentaNor.Rest.Contracts.Models.V2.DocumentModel> storageItemInfoConverter)
        {
            // Each dependency is stored as given; no argument is checked for null here, so a
            // missing one surfaces only when a method first uses that field.
            this.hostSettingsProvider = hostSettingsProvider;
            this.cacheManager = cacheManager;
            this.exceptionLogger = exceptionLogger;
            this.cacheSettings = cacheSettings;
            this.restApiFacade = restApiFacade;
            this.storageItemConverter = storageItemConverter;
            this.lookupItemConverter = lookupItemConverter;
            this.filterExtensionsHelper = filterExtensionsHelper;
            this.taskFactoryHelper = taskFactoryHelper;
            this.dateTimeHelper = dateTimeHelper;
            this.dlpConverter = dlpConverter;
            this.documentConverter = documentConverter;
            this.versionsConverter = versionsConverter;
            this.ndDocumentInformationConverter = ndDocumentInformationConverter;
            this.documentContainersConverter = documentContainersConverter;
            this.itemPermissionsInfoConverter = itemPermissionsInfoConverter;
            this.locationsTreeConverter = locationsTreeConverter;
            this.recentLocationsConverter = recentLocationsConverter;
            this.storageItemInfoConverter = storageItemInfoConverter;
            // The parameter is spelled containerDefaultAcl and the field containerDefaultACL; both
            // refer to the same dependency.
            this.containerDefaultACLConverter = containerDefaultAclConverter;
        }

        /// <summary>
        /// Serialize object to a JSON string.
        /// </summary>
        /// <param name="jsonObject">Object to Serialize.</param>
        /// <returns>Serialized JSON string.</returns>
        private string GetJsonString(object jsonObject)
        {
            // Null input gives a null string rather than the JSON literal "null", so callers must
            // be ready for null.
            if (jsonObject == null)
            {
                return null;
            }

            // Dates are written in the Microsoft format, as "\/Date(n)\/" with n in milliseconds
            // since the Unix epoch, and are handled as UTC, so a local DateTime is converted to
            // UTC before it is written.
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
                                                                {
                                                                    DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
                                                                    DateTimeZoneHandling = DateTimeZoneHandling.Utc
                                                                };
            // Indented formatting only adds whitespace inside objects and arrays; a lone value
            // such as a date still comes out as a single quoted string.
            return JsonConvert.SerializeObject(jsonObject, Formatting.Indented, jsonSerializerSettings);
        }

        /// <summary>
        /// Normalize json string to DateTime format.
        /// </summary>
        /// <param name="date">DateTime object.</param>
        /// <returns>DateTime formated string.</returns>
        private string GetJsonDate(DateTime date)
        {
            // A boxed DateTime is never null, so GetJsonString always returns a string here and
            // the Replace call below cannot hit null.
            string resultJsonDate = GetJsonString(date);

            // Strips the JSON escaping and quotes: the serialized text "\/Date(n)\/" in double
            // quotes becomes /Date(n)/ once the backslashes are removed and the surrounding quote
            // characters are trimmed.
            return resultJsonDate.Replace("\\", string.Empty).Trim('"');
        }

        /// <summary>
        /// Creates the attributes to send to the ZentaNor server.
        /// </summary>
        /// <param name="attributes">The attributes.</param>
        /// <param name="excludeEmptyDates">if set to <c>true</c> [exclude empty dates].</param>
        /// <param name="excludeNotEditableAttributes">if set to <c>true</c> [exclude not editable attributes].</param>
        /// <returns>List of attributes.</returns>
        private List<ZentaNor.Rest.Contracts.Models.V1.NdDocumentAttribute> CreateNdAttributes(IEnumerable<ProfileAttribute> attributes, bool excludeEmptyDates, bool excludeNotEditableAttributes)
        {
            // Both null and an empty sequence give null rather than an empty list; a non-empty
            // input whose items are all skipped gives an empty list instead.
            if (attributes == null || !attributes.Any())
            {
                return null;
            }

            var ndAttributes = new List<ZentaNor.Rest.Contracts.Models.V1.NdDocumentAttribute>();
            foreach (ProfileAttribute attribute in attributes)
            {
                // Inactive attributes are dropped no matter which flags the caller passed.
                if (!attribute.IsActive)
                {
                    continue;
                }

                // Attributes whose values are not editable are left out only when the caller asks;
                // otherwise they are sent too.
                if (excludeNotEditableAttributes && !attribute.IsAttributeValueEditable)
                {
                    continue;
                }

                // The conversion receives the negation of excludeEmptyDates, so excludeEmptyDates
                // = true passes false; the second argument is always false. A null result adds
                // nothing to the list.
                ZentaNor.Rest.Contracts.Models.V1.NdDocumentAttribute ndAttribute = attribute.ToNdDocumentAttribute(!excludeEmptyDates, false);
                if (ndAttribute != null)
                {
                    ndAttributes.Add(ndAttribute);
                }
            }

            return ndAttributes;
        }

        /// <summary>
        /// Updates StorageItemInfo with document stats.
        /// </summary>
        /// <param name="documentStat">NdDocumentStat.</param>
        /// <param name="info">StorageItemInfo.</param>
        private void FillStorageItemInfoFrom(ZentaNor.Rest.Contracts.Models.V1.NdDocumentStat documentStat, StorageItemInfo info)
        {
            // Id is built from the envelope and the extension through GetFormattedEnvelope, while
            // Identifier keeps the raw document id, so lookups must use the matching one;
            // documentStat must not be null.
            info.Id = documentStat.Envelope.GetFormattedEnvelope(documentStat.Extension);
            info.Identifier = documentStat.Id;
            info.ItemType = StorageItemInfo.TranslateItemTypeFromExtension(documentStat.Extension);
            info.Name = documentStat.Name;
            info.Extension = documentStat.Extension;
            info.CreatedBy = documentStat.CreatedBy;
            // ModifiedDate is converted with ToLocalTime, so LastModified is expressed in the
            // local time zone of the machine running this code.
            info.LastModified = documentStat.ModifiedDate.ToLocalTime();
            info.Url = GetDocumentUrl(documentStat.Id);
            // A new version takes precedence: OfficialVersion is used only when NewVersion is
            // null, and the label below follows the same rule, with NewVersionLabel before
            // VersionLabel.
            info.Version = documentStat.NewVersion ?? documentStat.OfficialVersion;
            info.VersionsCount = documentStat.Versions;
            info.VersionLabel = documentStat.NewVersionLabel ?? documentStat.VersionLabel;
            info.LatestVersionLabel = documentStat.LatestVersionLabel;
            info.LatestVersionNumber = documentStat.LatestVersionNumber;
            info.Checksum = documentStat.Checksum;
            info.ChecksumAlgorithm = documentStat.ChecksumAlgorithm;

            // NullCheck reads By from CheckedOutInfo with null as its fallback; IsCheckedOut is
            // then true only when the name is not null, empty or whitespace, and CheckedOutBy
            // keeps the raw value either way.
            var checkedOutBy = documentStat.CheckedOutInfo.NullCheck(i => i.By, null);
            info.IsCheckedOut = !string.IsNullOrWhiteSpace(checkedOutBy);
            info.CheckedOutBy = checkedOutBy;
        }

        /// <summary>
        /// Creates the short custom attribute.
        /// </summary>
        /// <param name="ndDocumentAttribute">The ND document attribute.</param>
        /// <returns>New created short attribute.</returns>
        private ProfileAttributeShort GenerateProfileAttributeShortFromNdDocumentAttribute(ZentaNor.Rest.Contracts.Models.V1.NdDocumentAttribute ndDocumentAttribute)
        {
            // NumericValue is derived from the text Value through ProfileAttributeValueHelper
            // rather than copied from a numeric field; the other members are copied as they are.
            return new ProfileAttributeShort
                       {
                           Id = ndDocumentAttribute.Id,
                           Value = ndDocumentAttribute.Value,
                           DateValue = ndDocumentAttribute.DateValue,
                           NumericValue = ProfileAttributeValueHelper.GetNumericValue(ndDocumentAttribute.Value),
                           Description = ndDocumentAttribute.Description
                       };
        }

        /// <summary>
        /// Creates a new <see cref="StorageItemInfo"/> using <see cref="ZentaNor.Rest.Contracts.Models.V1.NdDocumentStat"/>.
        /// </summary>
        /// <param name="documentStat"><see cref="ZentaNor.Rest.Contracts.Models.V1.NdDocumentStat"/>.</param>
        /// <returns>New <see cref="StorageItemInfo"/>.</returns>
        private StorageItemInfo CreateStorageItemInfo(ZentaNor.Rest.Contracts.Models.V1.NdDocumentStat documentStat)
        {
            // Uses the same mapping that CreateDocumentInfoFrom applies, so list items and
            // document details share the same base fields.
            var item = new StorageItemInfo();
            FillStorageItemInfoFrom(documentStat, item);
            return item;
        }

        /// <summary>
        /// Creates a new <see cref="DocumentInfo"/>.
        /// </summary>
        /// <param name="source"><see cref="ZentaNor.Rest.Contracts.Models.V1.NdDocumentInformation"/>.</param>
        /// <returns><see cref="DocumentInfo"/>.</returns>
        private DocumentInfo CreateDocumentInfoFrom(ZentaNor.Rest.Contracts.Models.V1.NdDocumentInformation source)
        {
            // Source, DocInfo, Misc and OwnerInfo are read without null checks, so all of them
            // must be present; the shared mapping fills the base fields first and the
            // document-specific fields are added afterwards.
            var documentInfo = new DocumentInfo();

            FillStorageItemInfoFrom(source.DocInfo, documentInfo);

            documentInfo.IsApproved = source.Misc.IsApproved;
            documentInfo.IsSigned = source.Misc.IsSigned;
            documentInfo.IsArchived = source.Misc.IsArchived;
            documentInfo.IsOnHold = source.Misc.IsHold;
            documentInfo.IsEcho = source.Misc.IsEcho;
            documentInfo.CabinetId = source.OwnerInfo.Cabinet;
            documentInfo.Permissions = source.Permissions;
            documentInfo.ContentServerSupported = source.ContentServerSupported;
            
            // When CheckedOut is present, it sets IsCheckedOut to true and fills the checkout
            // details, overriding what the shared mapping set; when it is absent, the value from
            // DocInfo stays.
            if (source.CheckedOut != null)
            {
                documentInfo.IsCheckedOut = true;
                documentInfo.CheckedoutByUserId = source.CheckedOut.By;
                documentInfo.CheckedoutComment = source.CheckedOut.Comment;
                documentInfo.CheckedoutDate = source.CheckedOut.When;
            }

            // Picks the single permission entry whose User is null or empty, with null as
            // NullCheck's fallback; SingleOrDefault gives null when no such entry exists and
            // throws when more than one does.
            ZentaNor.Rest.Contracts.Models.V1.NdDocumentPermission ndDocumentPermission = source.Permissions.NullCheck(
                p => p.SingleOrDefault(permission => string.IsNullOrEmpty(permission.User)),
                null);

            // Admin rights come only from that user-less entry, while edit rights are true if any
            // entry, for any user, allows Edit; the ?. chain turns a null Permissions into false
            // for edit rights.
            documentInfo.HasAdminPermision = ndDocumentPermission != null && ndDocumentPermission.Administer;
            documentInfo.HasEditPermision = source?.Permissions?.Any(p => p.Edit) ?? false;

            return documentInfo;
        }

        /// <summary>
        /// Creates a new <see cref="ProfileAttributeDefinition"/>.
        /// </summary>
        /// <param name="attribute"><see cref="ZentaNor.Rest.Contracts.Models.V2.CustomAttributeDefinition"/>.</param>
        /// <param name="cabinetInfo">Instance of <see cref="CabinetInfoWithWorkspaceOrganizedAttributeData"/>.</param>
        /// <returns>New object of type <see cref="ProfileAttributeDefinition"/>.</returns>
        private ProfileAttributeDefinition CreateProfileAttributeDefinition(ZentaNor.Rest.Contracts.Models.V2.CustomAttributeDefinition attribute, CabinetInfoWithWorkspaceOrganizedAttributeData cabinetInfo)
        {
            // PromptIfEmpty goes through Convert.ToInt16 and then Convert.ToBoolean, so zero
            // becomes false and any other number true, and a value outside the Int16 range throws.
            // Every definition gets the same MaxLookupSize of 50. The workspace,
            // workspace-organized and import source path flags each compare the attribute id with
            // an id from cabinetInfo, so cabinetInfo must not be null.
            return new ProfileAttributeDefinition
                       {
                           Id = attribute.Id,
                           AllowPunctuation = attribute.AllowPunctuation,
                           DefaultSourceId = attribute.DefaultFrom,
                           ForceUppercase = attribute.ForceUppercase,
                           PromptIfEmpty = Convert.ToBoolean(Convert.ToInt16(attribute.PromptIfEmpty)),
                           IsRequired = attribute.IsRequired,
                           LinkedId = attribute.Linked,
                           MaxLength = attribute.MaxLength,
                           MaxLookupSize = MaxLookupSize,
                           Name = attribute.Name,
                           UseLookup = attribute.UseLookup,
                           Type = attribute.Type,
                           RepositoryId = cabinetInfo.RepositoryId,
                           IsWorkspaceAttribute = attribute.Id == cabinetInfo.WorkspaceAttributeId,
                           IsWorkspaceOrganizedAttribute = attribute.Id == cabinetInfo.WorkspaceOrganizedAttributeID,
                           AllowMultipleValues = attribute.AllowMultipleValues,
                           DependencyType = attribute.DefaultFromBehavior,
                           RetainDynamicValue = attribute?.RetainDynamicValue ?? false,
                           IsDynamic = attribute.IsDynamic,
                           DoNotCopyContent = attribute.DoNotCopy,
                           IsReadOnly = attribute.ReadOnly,
                           IsLookupVisible = !attribute.HideLookup,
                           DefaultToCurrentDate = attribute.DefaultToCurrentDate,
                           IsImportSourcePathAttribute = attribute.Id == cabinetInfo.SourcePathAttributeId
                       };
        }

        /// <summary>
        /// Gets the cabinet attributes.
        /// </summary>
        /// <returns>List of profile attribute definitions.</returns>
        private OperationResult<List<ProfileAttributeDefinition>> GetCabinetAttributes(string parentCabinetId, CancellationToken token = default)
        {
            // Both lookups run one after the other before either result is checked, so the
            // membership call is made even when the cabinet lookup has already failed.
            OperationResult<CabinetInfoWithWorkspaceOrganizedAttributeData> cabinetInfoWithWorkspaceOrganizedAttributeData = GetCabinetInfoWithWorkspaceOrganizedAttributeData(parentCabinetId, token);
            OperationResult<MembershipModel> getMembershipResult = GetMembershipImpl(token);

            // A failed lookup returns its own failure details carrying an empty list, so callers
            // get an empty list rather than null along with the error; a cabinet failure is
            // reported ahead of a membership failure.
            if (!cabinetInfoWithWorkspaceOrganizedAttributeData.IsSuccessful)
            {
                // We should return all positively fetched info, despite on current exceptions
                return cabinetInfoWithWorkspaceOrganizedAttributeData.WithResult(new List<ProfileAttributeDefinition>());
            }

            if (!getMembershipResult.IsSuccessful)
            {
                // We should return all positively fetched info, despite on current exceptions
                return getMembershipResult.WithResult(new List<ProfileAttributeDefinition>());
            }

            // The repository is matched by Guid against the cabinet's RepositoryId;
            // SingleOrDefault throws if two repositories share that Guid, and a null Repositories
            // collection gives null.
            RepositoryInformation repository = getMembershipResult.Result.Repositories?.SingleOrDefault(
                i => i.Guid == cabinetInfoWithWorkspaceOrganizedAttributeData.Result.RepositoryId);

            // Cabinets is read without ?., so a matched repository must have a Cabinets
            // collection; the cabinet is matched by Guid against the cabinet id.
            CabinetInformation cabinet = repository?.Cabinets.SingleOrDefault(
                i => i.Guid == cabinetInfoWithWorkspaceOrganizedAttributeData.Result.Id);

            // Only repository attributes whose id appears in the cabinet's CustomAttributes are
            // kept, and none are kept when no cabinet matched. When no repository matched, the ?.
            // chain yields a successful result holding null, unlike the failure paths above, which
            // return an empty list.
            return OperationResult.Successful(
                repository?.CustomAttributes
                          .Where(i => cabinet?.CustomAttributes.Contains(i.Id) ?? false)
                          .Select(attribute => CreateProfileAttributeDefinition(attribute, cabinetInfoWithWorkspaceOrganizedAttributeData.Result))
                          .ToList());
        }

        /// <summary>
        /// Gets the items with skip token.
        /// Skip token is used to get the next set of items.
        /// </summary>
        /// <param name="ndContentItemsList">A list of instances of <see cref="ZentaNor.Rest.Contracts.Models.V1.NdContentItemsListWithAttributes"/>.</param>
        /// <param name="suppressContainerId">ContainerId to suppress from returning items.</param>
        /// <returns>Skip token and list of items in specified container.</returns>
        private Tuple<string, List<StorageItemInfo>> GetItemsWithSkipToken(ZentaNor.Rest.Contracts.Models.V1.NdContentItemsListWithAttributes ndContentItemsList, string suppressContainerId = null)
        {
            // A missing list or item collection yields a pair of nulls, so callers must check
            // Item2 for null and not just for emptiness.
            if (ndContentItemsList?.NdContentItemWithAttributes == null)
            {
                return Tuple.Create<string, List<StorageItemInfo>>(null, null);
            }

            // Only a well-formed relative Next string is parsed; an absolute URL, null or a
            // malformed value gives a null token, and so does a query with no $skiptoken key.
            string skipToken = Uri.IsWellFormedUriString(ndContentItemsList.Next, UriKind.Relative)
                                   ? HttpUtility.ParseQueryString(ndContentItemsList.Next)[SkipToken]
                                   : null;

            // When suppressContainerId has text, items whose standard envelope equals it are
            // filtered out; null, empty or whitespace keeps all items.
            IEnumerable<ZentaNor.Rest.Contracts.Models.V1.NdContentItemWithAttributes> items = string.IsNullOrWhiteSpace(suppressContainerId)
                                                                                   ? ndContentItemsList.NdContentItemWithAttributes
                                                                                   : ndContentItemsList.NdContentItemWithAttributes.Where(
                                                                                       ndContentItemWithAttributes => ndContentItemWithAttributes.StandardAttributes.Envelope != suppressContainerId);

            // The remaining items are mapped through CreateStorageItemInfoWithAttributes and
            // materialized with ToList, so the filter and the mapping run once here, not on each
            // later enumeration.
            return Tuple.Create(skipToken, items.Select(CreateStorageItemInfoWithAttributes).ToList());
        }

        /// <summary>
        /// Invalidates the DocumentIfo from cache by ID.
        /// </summary>
        /// <param name="id">Document id.</param>
        private void InvalidateDocumentInfoFromCache(string id)
        {
            // The lambda describes the Info call for this id, with null and a default token as its
            // other arguments, and the type argument names the cached result type; cacheManager
            // uses both to choose which cached entry to drop.
            cacheManager.InvalidateCacheDataForMethod<OperationResult<DocumentModel>>(
                () => restApiFacade.V2.Document.Info(id, null, default));
        }
    }
}
