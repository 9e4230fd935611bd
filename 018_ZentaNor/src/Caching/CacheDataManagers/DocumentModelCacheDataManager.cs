/*
 * Keeps one cached DocumentModel result for calls that carry a list of OptionalAttributes, and
 * tracks for each data block when its part expires and which extension attributes were loaded with
 * it. CheckIsActual reports whether every requested block is still fresh. UpdateCallInfo trims the
 * call's own attribute list in place so that only stale blocks and the extensions they need are
 * fetched. UpdateCachedResult merges the fetched model into the cached one and stamps the fetched
 * blocks with a new expiry, and InvalidateCachedData drops block entries. Every access to the
 * per-block dictionary, and the merge, runs under one lock.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;
using DecoratorAddin.Decorators;
using ZentaNor.Rest.Contracts.Enums.V2;

namespace ZentaNor.Decorators.Caching.CacheDataManagers
{
    public class DocumentModelCacheDataManager : BaseCacheDataManager
    {
        /// <summary>
        /// The lock object and the per-block dictionary are created here, so both exist before any
        /// override can run.
        /// </summary>
        public DocumentModelCacheDataManager()
        {
            updateCacheDataLocker = new object();
            optionalAttributesCacheExpirationDateInfoes = new Dictionary<OptionalAttributes, DataBlockCacheInfo>();
        }

        /// <summary>
        /// Returns false when the call has no attribute list. If the list names no data block at
        /// all, All over an empty set returns true.
        /// </summary>
        public override bool CheckIsActual(CallInformation callInfo)
        {
            // ToList makes a copy, so adding parent attributes here does not change the caller's
            // argument.
            var optionalAttributesArgument = GetOptionalAttributesArgument(callInfo)?.ToList();
            if (optionalAttributesArgument == null)
            {
                return false;
            }

            // Parents are added before the check so that asking only for a child still tests its
            // owning block. For example, Status_Hold brings in Status_General.
            ExtendOptionalAttributesWithOmittedParentAttributes(optionalAttributesArgument);
            lock (updateCacheDataLocker)
            {
                return GetDataBlocksFromAttributes(optionalAttributesArgument).All(dataBlock =>
                    CheckDataBlockHasActualData(dataBlock, optionalAttributesArgument, DateTime.Now));
            }
        }

        public override void UpdateCallInfo(CallInformation callInfo)
        {
            // This takes the call's own list, not a copy, so every removal below changes what the
            // outgoing call asks for.
            var optionalAttributesForLoading = GetOptionalAttributesArgument(callInfo);

            ExtendOptionalAttributesWithOmittedParentAttributes(optionalAttributesForLoading);
            lock (updateCacheDataLocker)
            {
                // Drops each requested data block whose cached part is unexpired and already holds
                // every requested extension of that block.
                RemoveActualDataBlockArguments(optionalAttributesForLoading);
            }
            // Runs after the fresh blocks are gone, so extension attributes that only served those
            // blocks are removed too. Trace: Locations_Path expands to [Locations_Path,
            // Locations_Extended, Locations]. If Locations is fresh it is removed, then both
            // extensions are removed, leaving an empty list.
            RemoveUnusedExtendDataAttributes(optionalAttributesForLoading);
        }

        public override void UpdateCachedResult(CallInformation callInfo, object result, int lifeTime)
        {
            lock (updateCacheDataLocker)
            {
                // Reads the list from the same call arguments, so after UpdateCallInfo it names
                // only the blocks that were actually fetched.
                var optionalAttributesArgument = GetOptionalAttributesArgument(callInfo);
                UpdateDocumentModel(result as OperationResult<DocumentModel>, optionalAttributesArgument);
                // Expiry is the current time plus lifeTime seconds. For example, lifeTime 300
                // makes the fetched blocks fresh for five minutes.
                UpdateAttributesExpirationDate(optionalAttributesArgument, DateTime.Now.AddSeconds(lifeTime));
            }
        }

        public override bool InvalidateCachedData(CallInformation callInfo)
        {
            var optionalAttributes = GetOptionalAttributesArgument(callInfo);
            // With no attribute list there is nothing to narrow down, so the whole cached result
            // is reported as invalid.
            if (optionalAttributes == null)
            {
                return true;
            }

            lock (updateCacheDataLocker)
            {
                InvalidateOptionalAttributes(optionalAttributes);
                // True only once no block entry is left, meaning nothing cached can be served any
                // more.
                return !optionalAttributesCacheExpirationDateInfoes.Any();
            }
        }

        private void UpdateDocumentModel(OperationResult<DocumentModel> requestOperationResult,
            List<OptionalAttributes> optionalAttributesArgument)
        {
            // The first result is stored whole. Later results only overwrite the parts whose
            // attributes appear in the list.
            if (CachedMethodResult == null)
            {
                CachedMethodResult = requestOperationResult;
                return;
            }

            var cachedModel = (CachedMethodResult as OperationResult<DocumentModel>)?.Result;
            var requestModel = requestOperationResult?.Result;

            // Check-out data has its own merge, because Login decides whether the owner's Guid and
            // Name are replaced.
            UpdateCheckOutInformation(cachedModel, requestModel, optionalAttributesArgument);

            UpdateModelIfAnyAttributeExist(() => cachedModel.Email = requestModel.Email, optionalAttributesArgument,
                OptionalAttributes.Email);

            UpdateModelIfAnyAttributeExist(() =>
                {
                    cachedModel.Attributes = requestModel.Attributes;
                },
                optionalAttributesArgument, OptionalAttributes.PAAttributes);

            // Base status flags are copied whenever Status_General is listed. Each sub-flag is
            // copied only when it is requested by itself.
            UpdateModelIfAnyAttributeExist(() =>
            {
                UpdateStatusAttributes(cachedModel, requestModel);
                UpdateModelIfAnyAttributeExist(() => cachedModel.Status.Favorite = requestModel.Status.Favorite,
                    optionalAttributesArgument, OptionalAttributes.Status_Favorite);
                UpdateModelIfAnyAttributeExist(() => cachedModel.Status.Hold = requestModel.Status.Hold,
                    optionalAttributesArgument, OptionalAttributes.Status_Hold);
                UpdateModelIfAnyAttributeExist(() => cachedModel.Status.Echo = requestModel.Status.Echo,
                    optionalAttributesArgument, OptionalAttributes.Status_Echo);
                UpdateModelIfAnyAttributeExist(() => cachedModel.Status.Deleted = requestModel.Status.Deleted,
                    optionalAttributesArgument, OptionalAttributes.Status_Deleted);
            }, optionalAttributesArgument, OptionalAttributes.Status_General);

            UpdateModelIfAnyAttributeExist(() => cachedModel.LockDocument = requestModel.LockDocument,
                optionalAttributesArgument, OptionalAttributes.LockDocument);

            UpdateModelIfAnyAttributeExist(() => cachedModel.CustomAttributes = requestModel.CustomAttributes,
                optionalAttributesArgument, OptionalAttributes.CustomAttributes);

            // Either DlpPolicies or DataClassificationInfo in the list causes both properties to
            // be copied together.
            UpdateModelIfAnyAttributeExist(() =>
                {
                    cachedModel.DlpPolicies = requestModel.DlpPolicies;
                    cachedModel.DataClassificationInfo = requestModel.DataClassificationInfo;
                }, optionalAttributesArgument, OptionalAttributes.DlpPolicies,
                OptionalAttributes.DataClassificationInfo);

            UpdateModelIfAnyAttributeExist(() =>
                {
                    cachedModel.Permissions = requestModel.Permissions;
                }, optionalAttributesArgument,
                OptionalAttributes.Permissions);

            UpdateModelIfAnyAttributeExist(() => cachedModel.Versions = requestModel.Versions,
                optionalAttributesArgument, OptionalAttributes.Versions);

            UpdateModelIfAnyAttributeExist(() => cachedModel.Locations = requestModel.Locations,
                optionalAttributesArgument, OptionalAttributes.Locations);

            UpdateModelIfAnyAttributeExist(() => cachedModel.Container = requestModel.Container,
                optionalAttributesArgument, OptionalAttributes.Container);

            UpdateModelIfAnyAttributeExist(() => cachedModel.Ancestors = requestModel.Ancestors,
                optionalAttributesArgument, OptionalAttributes.Ancestors);

            UpdateModelIfAnyAttributeExist(() => cachedModel.DocumentAttachments = requestModel.DocumentAttachments,
                optionalAttributesArgument, OptionalAttributes.DocumentAttachments);
        }

        /// <summary>
        /// Creates the Status object on the cached side when it is missing, then copies each base
        /// flag from the request. requestModel.Status must not be null.
        /// </summary>
        private void UpdateStatusAttributes(DocumentModel cachedModel, DocumentModel requestModel)
        {
            if (cachedModel.Status == null)
            {
                cachedModel.Status = new StatusAttributes();
            }

            cachedModel.Status.Access = requestModel.Status.Access;
            cachedModel.Status.Approved = requestModel.Status.Approved;
            cachedModel.Status.Archived = requestModel.Status.Archived;
            cachedModel.Status.ContentServerSupported = requestModel.Status.ContentServerSupported;
            cachedModel.Status.External = requestModel.Status.External;
            cachedModel.Status.Signed = requestModel.Status.Signed;
            cachedModel.Status.Locked = requestModel.Status.Locked;
            cachedModel.Status.OfficialLocked = requestModel.Status.OfficialLocked;
        }

        private void UpdateCheckOutInformation(DocumentModel cachedModel, DocumentModel requestModel,
            List<OptionalAttributes> optionalAttributesArgument)
        {
            // Nothing changes unless both models exist and either CheckOutInfo or Login was
            // requested.
            if (cachedModel != null && requestModel != null &&
                (optionalAttributesArgument.Contains(OptionalAttributes.CheckOutInfo) ||
                optionalAttributesArgument.Contains(OptionalAttributes.Login)))
            {
                // A request that reports no check-out clears the cached one.
                if (requestModel.CheckedOut == null)
                {
                    cachedModel.CheckedOut = null;
                    return;
                }

                // With no cached check-out, the requested object is taken as is instead of being
                // copied field by field.
                if (cachedModel?.CheckedOut == null)
                {
                    cachedModel.CheckedOut = requestModel.CheckedOut;
                    return;
                }

                cachedModel.CheckedOut.Comment = requestModel.CheckedOut.Comment;
                cachedModel.CheckedOut.When = requestModel.CheckedOut.When;
                // Without Login, the fetched Guid and Name are not taken, so the cached owner
                // values are kept.
                cachedModel.CheckedOut.Guid = optionalAttributesArgument.Contains(OptionalAttributes.Login)
                    ? requestModel.CheckedOut.Guid
                    : cachedModel.CheckedOut.Guid;
                cachedModel.CheckedOut.Name = optionalAttributesArgument.Contains(OptionalAttributes.Login)
                    ? requestModel.CheckedOut.Name
                    : cachedModel.CheckedOut.Name;
            }
        }

        private void UpdateModelIfAnyAttributeExist<T>(Action actionToUpdateModel, List<T> attributesArgument,
            params T[] requiredAttributes)
        {
            // If list item argument has intersections with required attributes else updating isn't necessary.
            if(requiredAttributes.Intersect(attributesArgument).Any())
            {
                actionToUpdateModel();
            }
        }

        #region Private Methods

        /// <summary>
        /// Finds the first non-null method argument whose runtime type is
        /// List&lt;OptionalAttributes&gt; or derives from it. Returns null when none matches.
        /// </summary>
        private List<OptionalAttributes> GetOptionalAttributesArgument(CallInformation callInfo)
        {
            var collectionOfOptionalAttributesType = typeof(List<OptionalAttributes>);
            return callInfo.MethodArguments
                .FirstOrDefault(i =>
                    i != null && collectionOfOptionalAttributesType.IsAssignableFrom(i.GetType())) as
                List<OptionalAttributes>;
        }
        /// <summary>
        /// First removes whole entries for the listed blocks. Then, from each remaining block, it
        /// removes the recorded extensions that were listed, which makes that block stale for any
        /// later request that includes them.
        /// </summary>
        private void InvalidateOptionalAttributes(List<OptionalAttributes> optionalAttributes)
        {
            // ToList is taken before removal, so the dictionary is not changed while the query is
            // being enumerated.
            foreach (var dataBlock in GetDataBlocksFromAttributes(optionalAttributes).ToList())
            {
                optionalAttributesCacheExpirationDateInfoes.Remove(dataBlock.Key);
            }

            foreach (var checkedExpirationDateInfo in optionalAttributesCacheExpirationDateInfoes)
            {
                checkedExpirationDateInfo.Value.ExtendDataAttributes.RemoveAll(i => optionalAttributes.Contains(i));
            }
        }

        /// <summary>
        /// Called under the lock, because it reads the per-block dictionary.
        /// </summary>
        private void RemoveActualDataBlockArguments(List<OptionalAttributes> optionalAttributesforLoading)
        {
            var dataBlocksFromAttributes = GetDataBlocksFromAttributes(optionalAttributesforLoading);
            // One timestamp is used for every block, so all of them are judged against the same
            // moment.
            var currentData = DateTime.Now;

            foreach (var dataBlockInfo in dataBlocksFromAttributes)
            {
                if (CheckDataBlockHasActualData(dataBlockInfo, optionalAttributesforLoading, currentData))
                {
                    // Removing from the list while looping is allowed here, because the loop runs
                    // over a separate list built from dataBlocksMap.
                    optionalAttributesforLoading.Remove(dataBlockInfo.Key);
                }
            }
        }

        /// <summary>
        /// Keeps an attribute only if it is a data block key or an extension of a block still in
        /// the list. For example, OwnerInfo survives when Permissions remains, even if Ancestors
        /// was removed.
        /// </summary>
        private void RemoveUnusedExtendDataAttributes(List<OptionalAttributes> optionalAttributesForLoading)
        {
            // The loop runs over a copy, so the original list can shrink inside it.
            var dataBlockAttributes = (optionalAttributesForLoading != null)
                ? optionalAttributesForLoading.ToList()
                : new List<OptionalAttributes>();
            var dataBlockEnabledAttributes = GetDataBlocksFromAttributes(optionalAttributesForLoading)
                .SelectMany(i => i.Value);

            foreach (var dataBlockAttribute in dataBlockAttributes)
            {
                if (!dataBlocksMap.Keys.Contains(dataBlockAttribute) &&
                    !dataBlockEnabledAttributes.Contains(dataBlockAttribute))
                {
                    optionalAttributesForLoading?.Remove(dataBlockAttribute);
                }
            }
        }

        /// <summary>
        /// A block is actual when it has an entry, its expiry is not before currentData, and every
        /// requested extension of it was recorded at the last load. Example: Versions was stored
        /// with [Other], and the request is [Versions, Versions_Extended]. Versions_Extended is
        /// missing from the record, so the result is false.
        /// </summary>
        private bool CheckDataBlockHasActualData(
            KeyValuePair<OptionalAttributes, List<OptionalAttributes>> dataBlockInfo,
            List<OptionalAttributes> optionalAttributesforLoading, DateTime currentData)
        {
            var dataBlockCacheInfo = GetDataBlockCacheInfo(dataBlockInfo.Key);
            // Only extensions that belong to this block and are requested count; other requested
            // attributes are ignored.
            var enabledDataBlockAttributes =
                dataBlockInfo.Value.Intersect(optionalAttributesforLoading);

            if (dataBlockCacheInfo == null || dataBlockCacheInfo.ExpirationDate < currentData ||
                enabledDataBlockAttributes.Any(i => !dataBlockCacheInfo.ExtendDataAttributes.Contains(i)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Does nothing on a null list. Child keys are collected before any parent is added, and
        /// each child's whole chain of parents is then walked.
        /// </summary>
        private void ExtendOptionalAttributesWithOmittedParentAttributes(List<OptionalAttributes> optionalAttributes)
        {
            var dataBlockAttributes = new List<OptionalAttributes>();
            if (optionalAttributes != null)
            {
                dataBlockAttributes =
                    parentChildAttributesRelationsMap.Keys.Intersect(optionalAttributes).ToList();
            }

            foreach (var parentChildAttribute in dataBlockAttributes)
            {
                ExtendOptionalAttributesWithOmittedParent(optionalAttributes, parentChildAttribute);
            }
        }

        /// <summary>
        /// Adds the parent only when it is absent, and goes on to that parent's parent.
        /// Locations_Path adds Locations_Extended, then Locations. The walk ends because the
        /// relation map has no cycles.
        /// </summary>
        private void ExtendOptionalAttributesWithOmittedParent(List<OptionalAttributes> optionalAttributes,
            OptionalAttributes attributeWithParent)
        {
            var parentAttribute = parentChildAttributesRelationsMap[attributeWithParent];
            if (!optionalAttributes.Contains(parentAttribute))
            {
                optionalAttributes.Add(parentAttribute);
                if (parentChildAttributesRelationsMap.ContainsKey(parentAttribute))
                {
                    ExtendOptionalAttributesWithOmittedParent(optionalAttributes, parentAttribute);
                }
            }
        }

        /// <summary>
        /// Returns null when the block has never been stored or has been invalidated.
        /// </summary>
        private DataBlockCacheInfo GetDataBlockCacheInfo(OptionalAttributes optionalAttribute)
        {
            if (optionalAttributesCacheExpirationDateInfoes.ContainsKey(optionalAttribute))
            {
                return optionalAttributesCacheExpirationDateInfoes[optionalAttribute];
            }

            return null;
        }

        /// <summary>
        /// Returns the map entries whose key appears in the list, in map order. Returns an empty
        /// list for a null list.
        /// </summary>
        private List<KeyValuePair<OptionalAttributes, List<OptionalAttributes>>> GetDataBlocksFromAttributes(
            List<OptionalAttributes> optionalAttributes)
        {
            return dataBlocksMap
                .Where(i => optionalAttributes != null && optionalAttributes.Contains(i.Key)).ToList();
        }

        /// <summary>
        /// Adds an entry for a block seen for the first time. For a known block, both the expiry
        /// and the extension record are replaced, not merged.
        /// </summary>
        private void UpdateAttributesExpirationDate(List<OptionalAttributes> optionalAttributes, DateTime expirationDate)
        {
            foreach (var checkedExpirationDateInfo in GetDataBlocksFromAttributes(optionalAttributes).ToList())
            {
                var dataBlockCacheInfo = GetDataBlockCacheInfo(checkedExpirationDateInfo.Key);
                if (dataBlockCacheInfo == null)
                {
                    dataBlockCacheInfo = new DataBlockCacheInfo();
                    optionalAttributesCacheExpirationDateInfoes.Add(checkedExpirationDateInfo.Key, dataBlockCacheInfo);
                }

                dataBlockCacheInfo.ExpirationDate = expirationDate;
                // The record becomes exactly the block's extensions found in this load. Reloading
                // Versions without Versions_Extended therefore removes Versions_Extended from the
                // record.
                dataBlockCacheInfo.ExtendDataAttributes = checkedExpirationDateInfo.Value.Intersect(optionalAttributes)
                    .ToList();
            }
        }

        #endregion

        /// <summary>
        /// The state kept per data block: when its cached part expires, and which extension
        /// attributes it was loaded with.
        /// </summary>
        private class DataBlockCacheInfo
        {
            public DateTime ExpirationDate { get; set; }
            public List<OptionalAttributes> ExtendDataAttributes { get; set; }
        }

        /// <summary>
        /// Guards the per-block dictionary and the merge into the cached result, which run on calls
        /// that may overlap.
        /// </summary>
        private readonly object updateCacheDataLocker;

        /// <summary>
        /// Keyed by data block attribute. A block has an entry only after it has been loaded, and
        /// loses it when invalidated.
        /// </summary>
        private readonly Dictionary<OptionalAttributes, DataBlockCacheInfo> optionalAttributesCacheExpirationDateInfoes;

        /// <summary>
        /// Maps a child attribute to the attribute it depends on. A child is never useful without
        /// its parent, so requests are widened along this map.
        /// </summary>
        private Dictionary<OptionalAttributes, OptionalAttributes> parentChildAttributesRelationsMap = new Dictionary<OptionalAttributes, OptionalAttributes>
        {
            {OptionalAttributes.Versions_Extended, OptionalAttributes.Versions},
            {OptionalAttributes.Status_Favorite, OptionalAttributes.Status_General},
            {OptionalAttributes.Status_Hold, OptionalAttributes.Status_General},
            {OptionalAttributes.Status_Echo, OptionalAttributes.Status_General},
            {OptionalAttributes.Status_Deleted, OptionalAttributes.Status_General},
            {OptionalAttributes.Locations_Extended, OptionalAttributes.Locations},
            {OptionalAttributes.Locations_Path, OptionalAttributes.Locations_Extended},
            {OptionalAttributes.CustomAttributes_Extended, OptionalAttributes.CustomAttributes},
            {OptionalAttributes.Login, OptionalAttributes.CheckOutInfo},
        };

        /// <summary>
        /// Maps each data block to the extension attributes that refine it. Blocks with an empty
        /// list have no extensions, and the same extension, such as Other, can belong to several
        /// blocks.
        /// </summary>
        private Dictionary<OptionalAttributes, List<OptionalAttributes>> dataBlocksMap = new Dictionary<OptionalAttributes, List<OptionalAttributes>>
        {
            {
                OptionalAttributes.Status_General, new List<OptionalAttributes>
                {
                    OptionalAttributes.Status_Favorite,
                    OptionalAttributes.Status_Hold, 
                    OptionalAttributes.Status_Echo,
                    OptionalAttributes.Status_Deleted
                }
            },
            {
                OptionalAttributes.PAAttributes,
                new List<OptionalAttributes>
                {
                    OptionalAttributes.Other,
                    OptionalAttributes.OwnerInfo
                }
            },
            {
                OptionalAttributes.Versions,
                new List<OptionalAttributes>
                {
                    OptionalAttributes.Versions_Extended,
                    OptionalAttributes.Other,
                    OptionalAttributes.OwnerInfo,
                    OptionalAttributes.DlpPolicies,
                    OptionalAttributes.DataClassificationInfo
                }
            },
            {
                OptionalAttributes.Permissions,
                new List<OptionalAttributes>
                {
                    OptionalAttributes.OwnerInfo
                }
            },
            {
                OptionalAttributes.CustomAttributes,
                new List<OptionalAttributes>
                {
                    OptionalAttributes.Other,
                    OptionalAttributes.CustomAttributes_Extended
                }
            },
            {
                OptionalAttributes.CheckOutInfo,
                new List<OptionalAttributes>
                {
                    OptionalAttributes.Login
                }
            },
            {
                OptionalAttributes.Locations,
                new List<OptionalAttributes>
                {
                    OptionalAttributes.Locations_Extended,
                    OptionalAttributes.Locations_Path,
                    OptionalAttributes.Other,
                    OptionalAttributes.OwnerInfo
                }
            },
            {
                OptionalAttributes.Container,
                new List<OptionalAttributes>
                {
                    OptionalAttributes.Other,
                    OptionalAttributes.OwnerInfo
                }
            },
            {
                OptionalAttributes.Ancestors,
                new List<OptionalAttributes>
                {
                    OptionalAttributes.Other,
                    OptionalAttributes.OwnerInfo
                }
            },
            {
                OptionalAttributes.LockDocument, new List<OptionalAttributes>{}
            },
            {
                OptionalAttributes.Email, new List<OptionalAttributes>{}
            },
            {
                OptionalAttributes.DlpPolicies, new List<OptionalAttributes>{}
            },
            {
                OptionalAttributes.DocumentAttachments, new List<OptionalAttributes>{}
            },
        };
    }
}
