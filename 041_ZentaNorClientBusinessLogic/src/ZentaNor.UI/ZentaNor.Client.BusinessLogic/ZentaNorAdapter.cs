/*
 * Part of an adapter that turns client requests about documents, versions, permissions, users and
 * cabinets into calls on a REST facade, mostly its V1 endpoints with a few V2 ones. Most methods
 * chain OperationResult continuations, so that a facade result is mapped by ContinueWith into
 * client models such as DocumentInfo, StorageItemInfo or CabinetMetadata. Most methods that change
 * a document first drop its cached info and versions through
 * InvalidateDocumentInfoWithVersionsFromCache, so later reads go back to the server. An optional
 * operationId is turned into a cancellation token by ObtainCancellationToken and handed to the
 * facade, and checkin, checkout and message creation also write journal records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.CSharp.RuntimeBinder;
using ZentaNor.Client.BusinessLogic.Properties;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Decorators.Caching;
using ZentaNor.Decorators.Contract;
using ZentaNor.Decorators.Contract.Attributes;
using ZentaNor.Rest.Contracts.Controllers;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Enums.V2;
using Newtonsoft.Json;
using NdUserInfo = ZentaNor.Rest.Client.DTO.NdUserInfo;
using NdSecurityTemplate = ZentaNor.Rest.Client.DTO.NdSecurityTemplate;

namespace ZentaNor.Client.BusinessLogic
{
    public partial class ZentaNorAdapter : IZentaNorAdapter, ICacheControl
    {
        public OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdVersionInformation> GetVersionInfo(string documentId, int versionNumber, bool clearCache = false)
        {
            // The cache manager identifies the entry to drop from the call expression it is given,
            // so the arguments in that lambda select which cached result is removed before the
            // fresh fetch below.
            if (clearCache)
            {
                cacheManager.InvalidateCacheDataForMethod<OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdVersionInformation>>(() =>
                    restApiFacade.V1.Document.GetVersionInfo(documentId, versionNumber, default, true));
            }
            return restApiFacade.V1.Document.GetVersionInfo(documentId, versionNumber);
        }

        public OperationResult ReadDocument(string id, int version, Stream documentStream, bool addToRecent, CancellationToken cancellationToken = default)
        {
            // Reads the given version's content into the caller's stream with checkout fixed to
            // false, so reading never takes a lock on the document.
            return restApiFacade.V1.Document.ReadDocument(id: id, documentStream: documentStream, checkout: false, addToRecent: addToRecent, version: version, cancellationToken: cancellationToken);
        }

        public OperationResult<DocumentInfo> CreateDocument(string fileName, bool isCabinetDestination, string directoryId,
            ICollection<ProfileAttribute> attributes, ICollection<NdDocumentPermission> permissions, bool? freezeAcl,
            bool? addToRecents = null, bool? allowClosedAttributes = null, string operationId = null)
        {
            // A null or unknown operationId still yields a token from ObtainCancellationToken, and
            // that token lets a running create be cancelled by operation id.
            var token = ObtainCancellationToken(operationId);

            // A null addToRecents is treated as true, and the attributes are converted with
            // CreateNdAttributes before being sent.
            return restApiFacade.V1.Document.CreateDocument(directoryId, isCabinetDestination, fileName,
                    CreateNdAttributes(attributes, true, false), permissions, addToRecents ?? true, true, true, token, freezeAcl, allowClosedAttributes, CopyDocumentIndexPriority)
                .ContinueWith(documentInformation =>
                {
                    var documentInfo = CreateDocumentInfoFrom(documentInformation);
                    // ProfileAttributes is filled from the caller's collection and not from the
                    // server reply, so attributes must not be null or ToList throws inside the
                    // continuation.
                    documentInfo.ProfileAttributes = attributes.ToList();
                    return documentInfo;
                });

        }

        public OperationResult<DocumentInfo> CreateMessage(string fileName, bool isCabinetDestination, string directoryId,
            ICollection<ProfileAttribute> attributes, ICollection<NdDocumentPermission> permissions, bool? freezeAcl,
            EmailMetadata messageInfo, DateTime? modified, byte[] data, bool addToRecent,
            bool? allowClosedAttributes = null, string operationId = null, string currentUser = null)
        {
            var token = ObtainCancellationToken(operationId);
            // The email metadata is sent as a JSON string, and the modified date is converted with
            // GetJsonDate only when present, otherwise null is sent.
            var createdMessage = restApiFacade.V1.Document.CreateMessage(directoryId,
                    isCabinetDestination, fileName, data, CreateNdAttributes(attributes, true, false), permissions,
                    GetJsonString(messageInfo), modified.HasValue ? GetJsonDate(modified.Value) : null, addToRecent, true, token, true, freezeAcl,
                    allowClosedAttributes, CopyDocumentIndexPriority)
                .ContinueWith(documentInformation =>
                {
                    var documentInfo = CreateDocumentInfoFrom(documentInformation);
                    documentInfo.ProfileAttributes = attributes.ToList();
                    return documentInfo;
                });

            // The journal record is written whether or not creation succeeded; a failed result
            // gives a null Id through the null-conditional chain. messageInfo must not be null,
            // since Subject and EmailId are read here.
            JournalHelper.AddEmailRecord("Saving Email", messageInfo.Subject, messageInfo.EmailId, currentUser,
                createdMessage?.Result?.Id, createdMessage);

            return createdMessage;
        }


        public OperationResult<StorageItemInfo> UpdateDocument(string id, int version, string sourceFileName,
            DateTime? versionModifiedDate, bool addToRecent, bool persistLastModified, bool persistEmail = false,
            bool checkOutRequired = true, string contentTag = null, string matchContentTag = null,
            bool contentServerSupported = false, bool setOfficial = false)
        {
            // Cached info is dropped before the upload, so a read after the update cannot return
            // the old version list.
            InvalidateDocumentInfoWithVersionsFromCache(id);

            return restApiFacade.V1.Document.UpdateDocumentVersion(id, version, sourceFileName, versionModifiedDate,
                    addToRecent, persistLastModified, persistEmail, checkOutRequired, contentTag, matchContentTag,
                    contentServerSupported, setOfficial)
                .ContinueWith(documentStat =>
                {
                    var storageItemInfo = CreateStorageItemInfo(documentStat);
                    // When the server reports no new version number the requested one is kept, for
                    // example version 3 with a null NewVersion stays 3. The label is replaced only
                    // by a non-empty server label, otherwise the value set by
                    // CreateStorageItemInfo stays.
                    storageItemInfo.Version = documentStat.NewVersion ?? version;
                    if (!string.IsNullOrEmpty(documentStat.NewVersionLabel))
                        storageItemInfo.VersionLabel = documentStat.NewVersionLabel;
                    return storageItemInfo;
                });
        }

        public OperationResult<DocumentModel> GetDocumentVersionDocumentModel(string id, int versionNumber)
        {
            // The V2 info call addresses a single version as "id/version", for example "ABC/2",
            // and asks for all optional attributes.
            return restApiFacade.V2.Document.Info($"{id}/{versionNumber}", OptionalAttributesHolder.AllInfo);
        }

        public OperationResult<StorageItemInfo> CreateDocumentVersion(string id, int? version, string @extension,
            string description, string versionName, bool isOfficial, bool isSubVersion, CheckOutState checkOutRequired,
            bool checkOut = false, bool? addToRecent = null, bool copyContent = true)
        {
            InvalidateDocumentInfoWithVersionsFromCache(id);

            // With an explicit version the new version is copied from that version, otherwise from
            // the official one. In both branches a null description or name becomes an empty
            // string and a null addToRecent becomes true.
            return (version.HasValue
                    ? restApiFacade.V1.Document.CreateDocumentVersionFromVersion(id, extension, description ?? string.Empty,
                        versionName ?? string.Empty, isOfficial, isSubVersion, addToRecent ?? true, version.Value,
                        checkOutRequired, checkOut, copyContent)
                    : restApiFacade.V1.Document.CreateDocumentVersionFromOfficialVersion(id, extension, description ?? string.Empty,
                        versionName ?? string.Empty, isOfficial, isSubVersion, addToRecent ?? true, checkOutRequired,
                        checkOut, copyContent))
                .ContinueWith(ds => CreateStorageItemInfo(ds));
        }

        public OperationResult<NdDocumentStat> SetOfficialVersion(string id, int version)
        {
            // The version list is fetched first, and the set call is chained after the check that
            // the number exists.
            return restApiFacade.V1.Document.GetVersionsList(id)
                                .ContinueWith(vl =>
                                {
                                    // The lookup throws a RuntimeBinderException inside the
                                    // continuation when no listed version has the requested
                                    // Number.
                                    var versionInfo = vl.Items.FirstOrDefault(x => x.Number == version);
                                    if (versionInfo == null)
                                        throw new RuntimeBinderException($"Failed to find versions with version number = {version}");
                                })
                                .ContinueWith(() => restApiFacade.V1.Document.SetOfficialVersion(id, version));

        }
        public OperationResult SetDocumentProfile(string id, ICollection<ProfileAttribute> attributes, bool? allowClosedAttributes = null, string operationId = null)
        {
            // A null or empty attribute collection returns success at once, without a server call,
            // a cancellation token or a cache invalidation.
            if (attributes?.Any() == true)
            {
                var token = ObtainCancellationToken(operationId);

                InvalidateDocumentInfoWithVersionsFromCache(id);

                return restApiFacade.V1.Document.SetDocumentInfo(id, CreateNdAttributes(attributes, false, true), allowClosedAttributes, token);
            }

            return OperationResult.Successful();
        }

        public OperationResult SetDocumentPermissions(string id, ICollection<NdDocumentPermission> permissions)
        {
            InvalidateDocumentInfoWithVersionsFromCache(id);

            return restApiFacade.V1.Document.SetDocumentAcl(id, permissions);
        }

        public OperationResult SetContainerPermissions(string cabinetId, string containerId, ICollection<NdDocumentPermission> permissions)
        {
            // Each V1 permission is mapped field by field to a V2 Permission, User becoming
            // Principal and DefaultPermissions becoming Default. Select is lazy, so the mapping
            // runs when the facade enumerates it.
            var v2Permissions = permissions.Select(i => new Permission()
            {
                Principal = i.User,
                Administer = i.Administer,
                Default = i.DefaultPermissions,
                Edit = i.Edit,
                None = i.None,
                Share = i.Share,
                View = i.View,
                Persistent = i.Persistent
            });

            // Server errors are folded into one OperationError whose message joins the
            // descriptions with "; ", for example errors "A" and "B" give "A; B"; without errors a
            // plain success is returned and the response payload is dropped.
            return restApiFacade.V2.Cabinet.SetContainerAcl(cabinetId, containerId, v2Permissions)
                .ContinueWith(i => i.Errors?.Any() == true ? new OperationResult(string.Join("; ", i.Errors.Select(e => e.Description)), OperationStatus.OperationError) : OperationResult.Successful());
        }

        public OperationResult FreezeUnfreezeDocumentAcl(string documentId, bool isFrozen)
        {
            return restApiFacade.V1.Document.FreezeUnfreezeDocumentAcl(documentId, isFrozen);
        }

        public OperationResult Checkin(string id, string currentUser)
        {
            try
            {
                // Invalidation runs inside the try, so a failure there is also journaled and
                // rethrown.
                InvalidateDocumentInfoWithVersionsFromCache(id);

                var checkIn = restApiFacade.V1.Document.Checkin(id);

                // The result of the check-in call is journaled as returned, including a failed
                // OperationResult.
                JournalHelper.AddRecord(action: "Check in",
                                        userId: currentUser,
                                        docId: id,
                                        operation: checkIn);


                return checkIn;
            }
            catch (Exception ex)
            {
                // An exception becomes an error record with its message and is then rethrown with
                // "throw;", so the caller still sees the original exception and stack.
                JournalHelper.AddRecord(action: "Check in",
                                        userId: currentUser,
                                        docId: id,
                                        operation: new OperationResult($"Exception: {ex.Message}",
                                                                    OperationStatus.OperationError));

                throw;
            }

        }

        public OperationResult<StorageItemInfo> Checkout(string id, bool addToRecent, int version, string currentUser)
        {
            try
            {
                InvalidateDocumentInfoWithVersionsFromCache(id);

                // The checkout is sent with the resource text CheckoutComment as its comment, and
                // its document stat is mapped to StorageItemInfo.
                var checkIn = restApiFacade.V1.Document.Checkout(id, addToRecent, version, Resources.CheckoutComment)
                    .ContinueWith(documentStat => CreateStorageItemInfo(documentStat));

                JournalHelper.AddRecord(action: "Check out",
                    userId: currentUser,
                    docId: id,
                    operation: checkIn);


                return checkIn;
            }
            catch (Exception ex)
            {
                // As in Checkin, the exception is journaled as an error result before being
                // rethrown unchanged.
                JournalHelper.AddRecord(action: "Check out",
                    userId: currentUser,
                    docId: id,
                    operation: new OperationResult($"Exception: {ex.Message}",
                        OperationStatus.OperationError));

                throw;
            }
        }

        [BypassOfflineMode]
        public OperationResult<NdUserInfo> GetUserInfo(string id = null)
        {
            return restApiFacade.V1.User.GetUserInfo(id);
        }

        public OperationResult<CabinetInfo> GetCabinetInfo(string id, string operationId = null)
        {
            var token = ObtainCancellationToken(operationId);

            // The operationId is resolved to a token here, and the lookup itself is left to
            // GetCabinetInfoImpl.
            return GetCabinetInfoImpl(id, token);
        }

        public OperationResult<CabinetMetadata> GetCabinetMetadata(string id, string operationId = null)
        {
            // Guard.ArgumentNotNull rejects a null id before any token is obtained or request is
            // sent.
            Guard.ArgumentNotNull(id, nameof(id));

            var token = ObtainCancellationToken(operationId);

            // One metadata object is captured by every continuation below and filled step by step:
            // settings, then security templates, then profile templates, all under the same token.
            var metadata = new CabinetMetadata { Id = id };

            return restApiFacade.V1.Cabinet.GetCabinetSettings(id, token)
                .ContinueWith(cabinetSettings =>
                {
                    // Only the two folder-related flags are taken from the settings, and this step
                    // returns nothing, so the next continuation starts a new facade call.
                    metadata.AllowFileInWorkspaces = cabinetSettings.AllowFileInWorkspaces;
                    metadata.ForceFoldering = cabinetSettings.ForceFoldering;
                })
                .ContinueWith(() => restApiFacade.V1.Cabinet.GetCabinetSecurityTemplates(id, token, false))
                .ContinueWith(securityTemplates => (metadata.SecurityTemplates = securityTemplates))
                .ContinueWith(() => restApiFacade.V1.Cabinet.GetCabinetProfileTemplates(id, token))
                .ContinueWith(profileTemplates =>
                {
                    // The last step stores the profile templates and returns the now complete
                    // metadata as the result of the chain.
                    metadata.ProfileTemplates = profileTemplates;
                    return metadata;
                });
        }

        public OperationResult<ShortCabinetMetadata> GetShortCabinetMetadata(string cabinetId, string operationId = null)
        {
            Guard.ArgumentNotNull(cabinetId, nameof(cabinetId));

            var token = ObtainCancellationToken(operationId);

            var metadata = new ShortCabinetMetadata { Id = cabinetId };

            // Same as the settings step of GetCabinetMetadata, but the chain ends after the
            // settings and returns the metadata with only Id and the two flags set.
            return restApiFacade.V1.Cabinet.GetCabinetSettings(cabinetId, token)
                .ContinueWith(cabinetSettings =>
                {
                    metadata.AllowFileInWorkspaces = cabinetSettings.AllowFileInWorkspaces;
                    metadata.ForceFoldering = cabinetSettings.ForceFoldering;
                })
                .ContinueWith(() => metadata);
        }

        public OperationResult<List<NdSecurityTemplate>> GetSecurityTemplates(string cabinetId, string operationId = null)
        {
            Guard.ArgumentNotNull(cabinetId, nameof(cabinetId));

            var token = ObtainCancellationToken(operationId);

            // The returned templates are copied into a new List, so the caller receives a list it
            // can change without touching the facade's collection.
            return restApiFacade.V1.Cabinet.GetCabinetSecurityTemplates(cabinetId, token, true)
                .ContinueWith(securityTemplates => new List<NdSecurityTemplate>(securityTemplates));
        }

        public OperationResult<List<NdProfileTemplate>> GetProfileTemplates(string cabinetId, string operationId = null)
        {
            Guard.ArgumentNotNull(cabinetId, nameof(cabinetId));

            var token = ObtainCancellationToken(operationId);

            // As with the security templates, the profile templates are copied into a new List
            // before being returned.
            return restApiFacade.V1.Cabinet.GetCabinetProfileTemplates(cabinetId, token)
                .ContinueWith(profileTemplates => new List<NdProfileTemplate>(profileTemplates));
        }

    }
}
