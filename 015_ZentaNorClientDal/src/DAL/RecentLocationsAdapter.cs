/*
 * Keeps two per-user lists of recently used storage locations: a general list, and a suggestion
 * list keyed by email address that can also hold a cabinet id and retained profile attributes as
 * JSON. Both lists point at shared RecentLocation rows, which are created by upsert and deleted
 * only when no record in either list still refers to them. Each public call resolves its own unit
 * of work from the container, gets the current user id from the user adapter, and queries or
 * writes inside that id's continuation. Writes run in a transaction scope under one instance lock
 * and trim each list to its newest MaxRecentCount entries by UpdatedUtcTicks. Reads return at most
 * that many entries, newest first.
 */
namespace ZentaNor.Client.Dal
{
    using Common.Contracts;
    using Common.Contracts.Infrastructure;
    using Common.Contracts.Interfaces;
    using Common.Contracts.Models;
    using Decorators.Contract;
    using Entities;
    using Helpers;
    using IoC.Interfaces;
    using Repositories.Interfaces;
    using Rest.Contracts.Models;
    using Rest.Contracts.Models.V1;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class RecentLocationsAdapter : IRecentLocationsAdapter
    {
        /// <summary>
        /// Caps how many entries each read returns and how far the write paths trim; the suggestion
        /// list is counted separately for each user and email address.
        /// </summary>
        private const int MaxRecentCount = 10;
        private readonly IInjectionContainer simpleInjectorContainer;
        private readonly IZentaNorAdapter zentaNorAdapter;
        private readonly IUserAdapter userAdapter;
        private readonly IExceptionLogger exceptionLogger;
        /// <summary>
        /// Shared by the update and remove methods so their read-count-delete sequences on this
        /// instance don't interleave; the read methods don't take it.
        /// </summary>
        private readonly object locker = new object();

        public RecentLocationsAdapter(IZentaNorAdapter zentanorAdapter,
                                      IInjectionContainer simpleInjectorContainer,
                                      IUserAdapter userAdapter,
                                      IExceptionLogger exceptionLogger)
        {
            this.simpleInjectorContainer = simpleInjectorContainer;
            zentaNorAdapter = zentanorAdapter;
            this.userAdapter = userAdapter;
            this.exceptionLogger = exceptionLogger;
        }

        /// <summary>
        /// Refreshes the item's display name and path from the server, then records it in the
        /// current user's general recent list; failures are logged, not thrown.
        /// </summary>
        public void UpdateCommonRecentLocation(RecentLocationStorageInfo item, string operationId = null)
        {
            try
            {
                // Only items whose StorageItemInfo passes this check go further: the Id must be
                // non-null and CanBeRecentLocation must accept the item type; anything else is
                // silently ignored.
                if (item.StorageItemInfo.NullCheck(itemInfo => itemInfo.Id != null && StorageItemTypeHelper.CanBeRecentLocation(itemInfo.ItemType)))
                {
                    lock (locker)
                    {
                        // Runs before the write so the stored name and the last segment of the
                        // stored path match the server's current name.
                        UpdateStorageItemName(item, operationId);
                        using (var unitOfWork = simpleInjectorContainer.Resolve<IUnitOfWork>())
                        {
                            // The add-or-update runs only if the user id call gives a value to the
                            // continuation, and inside a transaction scope so the trim, location
                            // upsert and list upsert are applied together.
                            userAdapter.GetCurrentUserId().ContinueWith(id => unitOfWork.PerformInTransactionScope(() => AddOrUpdateCommonRecentLocation(item, id, unitOfWork)));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Swallowed after logging, so callers never see a failure from recording a recent
                // location.
                exceptionLogger.Log(ex, true, false);
            }
        }

        /// <summary>
        /// Reads the current user's general list, newest first, capped at MaxRecentCount, and maps
        /// each row's shared location into a RecentLocationStorageInfo that shows the repository in
        /// its path.
        /// </summary>
        public OperationResult<List<RecentLocationStorageInfo>> GetCommonRecentLocations()
        {
            using (var unitOfWork = simpleInjectorContainer.Resolve<IUnitOfWork>())
            {
                // Include loads the RecentLocation navigation property, which the Select reads for
                // every field.
                return userAdapter.GetCurrentUserId().ContinueWith(userId => unitOfWork.CommonRecentLocationsRepository.Include(i => i.RecentLocation)
                                                                                        .Get(i => i.UserId == userId,
                                                                                             i => i.OrderByDescending(@record => @record.UpdatedUtcTicks), MaxRecentCount)
                                                                                        .Select(item => new RecentLocationStorageInfo(item.RecentLocation.LocationId, item.RecentLocation.LocationIdentifier, item.RecentLocation.LocationName, item.RecentLocation.LocationType,
                                                                                                                                      item.RecentLocation.LocationPath)
                                                                                        {
                                                                                            ShowRepositoryInPath = true,
                                                                                        })
                                                                                        .ToList()
                                                                                        .ToOperationResult());
            }
        }

        /// <summary>
        /// Deletes the location from both of the current user's lists in one transaction, then
        /// drops the shared location row if nothing else uses it.
        /// </summary>
        public void RemoveRecentLocationFromRecents(string id)
        {
            lock (locker)
            {
                using (var unitOfWork = simpleInjectorContainer.Resolve<IUnitOfWork>())
                {
                    userAdapter.GetCurrentUserId().ContinueWith(userId => unitOfWork.PerformInTransactionScope(() =>
                    {
                        // Both deletes are scoped to this user, so the same location in other
                        // users' lists stays.
                        var removedCommonLocationsCount = unitOfWork.CommonRecentLocationsRepository.DeleteMany(i => i.RecentLocation.LocationId == id && i.UserId == userId);
                        var removedSuggestiveLocationsCount = unitOfWork.SuggestedRecentLocationsRepository.DeleteMany(i => i.RecentLocation.LocationId == id && i.UserId == userId);
                        // The shared-row cleanup is skipped when neither list held the location,
                        // since nothing could have been released.
                        if (removedCommonLocationsCount > 0 || removedSuggestiveLocationsCount > 0)
                        {
                            RemoveNotUsedRecentLocation(id, unitOfWork);
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Returns the suggestion entries for this user and email address, newest first and capped
        /// at MaxRecentCount, including cabinet id and retained attributes parsed from JSON.
        /// </summary>
        public OperationResult<List<RecentLocationStorageInfo>> GetSuggestiveRecentLocationsForEmailAddress(string emailAddress)
        {
            // A null or empty address yields an empty successful list without resolving a unit of
            // work.
            if (string.IsNullOrEmpty(emailAddress))
            {
                return new List<RecentLocationStorageInfo>().ToOperationResult();
            }

            using (var unitOfWork = simpleInjectorContainer.Resolve<IUnitOfWork>())
            {
                return userAdapter.GetCurrentUserId().ContinueWith(userId => unitOfWork.SuggestedRecentLocationsRepository.Include(i => i.RecentLocation)
                                                                                        .Get(i => i.UserId == userId && i.EmailAddress == emailAddress, i => i.OrderByDescending(@record => @record.UpdatedUtcTicks), MaxRecentCount)
                                                                                        .Select(item => new RecentLocationStorageInfo(item.RecentLocation.LocationId, item.RecentLocation.LocationIdentifier, item.RecentLocation.LocationName, item.RecentLocation.LocationType,
                                                                                                                                      item.RecentLocation.LocationPath, item.CabinetId, JsonHelper.JsonToOptions<List<ProfileAttributeValue>>(item.RetainedAttributes), null, false,
                                                                                                                                      false)
                                                                                        {
                                                                                            ShowRepositoryInPath = true,
                                                                                        })
                                                                                        .ToList()
                                                                                        .ToOperationResult());
            }
        }

        /// <summary>
        /// Builds a profile template from the attributes retained with one suggestion entry,
        /// matched on user, email address and location id.
        /// </summary>
        public OperationResult<NdProfileTemplate> GetLocationRetainedAttributes(string emailAddress, string locationId)
        {
            using (var unitOfWork = simpleInjectorContainer.Resolve<IUnitOfWork>())
            {
                // ToResult(null) turns a missing user id or a missing entry into null, and both
                // lead to the early return below.
                var suggestedRecentLocationEntity = userAdapter.GetCurrentUserId()
                                                               .ContinueWith(userId => unitOfWork.SuggestedRecentLocationsRepository.GetFirstOrDefault(i => i.UserId == userId && i.EmailAddress == emailAddress &&
                                                                                                                                                           i.RecentLocation.LocationId == locationId))
                                                               .ToResult(null);
                if (suggestedRecentLocationEntity == null)
                {
                    return null;
                }

                // RetainedAttributes may be an empty string, because the insert path stores one
                // when attributes aren't saved; the null-conditional below turns a null parse into
                // an empty attribute list.
                var attributes = JsonHelper.JsonToOptions<List<ProfileAttributeValue>>(suggestedRecentLocationEntity.RetainedAttributes);

                // Date values stored as UTC ticks are converted to local time; attributes without
                // a date get DateTime.MinValue.
                var retainedAttributes = attributes?.Select(
                                                        attribute => new NdDocumentAttribute
                                                        {
                                                            Id = attribute.Id,
                                                            Value = attribute.Value,
                                                            DateValue = attribute.DateLocalValue.HasValue ? new DateTime(attribute.DateTicksUtcValue.Value, DateTimeKind.Utc).ToLocalTime() : DateTime.MinValue,
                                                            Description = attribute.Description,
                                                        })
                                                    .ToList() ??
                                                    new List<NdDocumentAttribute>();
                // UseAttributeValuesAsInitial tells the consumer to prefill the profile with these
                // retained values.
                return new NdProfileTemplate
                {
                    Attributes = retainedAttributes,
                    UseAttributeValuesAsInitial = true,
                }.ToOperationResult();
            }
        }

        /// <summary>
        /// Picks the most recent workspace suggestion for an email address, optionally narrowed by
        /// cabinet and by a set of attributes that must all be present on the stored entry.
        /// </summary>
        public OperationResult<RecentLocationStorageInfo> GetLastSuggestedWorkspace(string emailAddress, List<ProfileAttributeValue> workspaceAttributes, string cabinetId)
        {
            // No address means no suggestion: returns a successful result holding null.
            if (string.IsNullOrEmpty(emailAddress))
            {
                return ((RecentLocationStorageInfo)null).ToOperationResult();
            }

            using (var unitOfWork = simpleInjectorContainer.Resolve<IUnitOfWork>())
            {
                // Unlike the other readers, the user id result is checked directly so a failure is
                // passed back as an empty result of the right type.
                var userIdOperation = userAdapter.GetCurrentUserId();
                if (!userIdOperation.HasResult)
                {
                    return userIdOperation.ToEmptyResult<RecentLocationStorageInfo>();
                }

                // Only workspace-type locations are loaded, newest first, and only the newest
                // MaxRecentCount are searched, so older matches are never found.
                var suggestionLocations = unitOfWork.SuggestedRecentLocationsRepository.Include(i => i.RecentLocation)
                                                    .Get(i => i.UserId == userIdOperation.Result && i.EmailAddress == emailAddress && i.RecentLocation.LocationType == (int)StorageItemType.Workspace,
                                                         i => i.OrderByDescending(@record => @record.UpdatedUtcTicks), MaxRecentCount)
                                                    .Select(item => new RecentLocationStorageInfo(item.RecentLocation.LocationId, item.RecentLocation.LocationIdentifier, item.RecentLocation.LocationName,
                                                                                                  item.RecentLocation.LocationType, item.RecentLocation.LocationPath, item.CabinetId,
                                                                                                  JsonHelper.JsonToOptions<List<ProfileAttributeValue>>(item.RetainedAttributes)))
                                                    .ToList();

                // With attributes given, an entry matches when its cabinet equals cabinetId and
                // every requested attribute appears in its stored ones under
                // CustomEqualityComparer. Example: request {A, B}, stored {A, B, C}, the
                // intersection has 2 items, equal to the request count 2, so it matches; stored
                // {A, C} gives 1 and fails.
                if (workspaceAttributes?.Any() == true)
                {
                    return suggestionLocations.Where(workspace => workspace.CabinetId == cabinetId &&
                                                                  workspaceAttributes.Intersect(workspace.ProfileAttributeValues, ProfileAttributeValue.CustomEqualityComparer).Count() ==
                                                                  workspaceAttributes.Count)
                                              .FirstOrDefault()
                                              .ToOperationResult();
                }

                // Without attributes, a non-null cabinetId filters by cabinet alone; a null one
                // returns the newest workspace suggestion of any cabinet.
                if (cabinetId != null)
                {
                    return suggestionLocations.Where(workspace => workspace.CabinetId == cabinetId).FirstOrDefault().ToOperationResult();
                }

                return suggestionLocations.FirstOrDefault().ToOperationResult();
            }
        }

        /// <summary>
        /// Refreshes the item's name and path, then records it in the suggestion list for this user
        /// and email address, optionally with its cabinet and profile attributes; failures are
        /// logged, not thrown.
        /// </summary>
        public void UpdateSuggestiveRecentLocation(RecentLocationStorageInfo recentLocationInfo, bool saveLocationWithProfile, string emailAddress)
        {
            try
            {
                if (recentLocationInfo.StorageItemInfo.NullCheck(itemInfo => itemInfo.Id != null && StorageItemTypeHelper.CanBeRecentLocation(itemInfo.ItemType)))
                {
                    lock (locker)
                    {
                        // Called without an operation id, so the server lookups get null for it.
                        UpdateStorageItemName(recentLocationInfo);
                        using (var unitOfWork = simpleInjectorContainer.Resolve<IUnitOfWork>())
                        {
                            userAdapter.GetCurrentUserId().ContinueWith(id =>
                            {
                                // Inside the continuation the item type is checked again before
                                // the transactional add or update runs.
                                if (StorageItemTypeHelper.CanBeRecentLocation(recentLocationInfo.StorageItemInfo.ItemType))
                                {
                                    unitOfWork.PerformInTransactionScope(() => AddOrUpdateSuggestiveRecentLocation(recentLocationInfo, saveLocationWithProfile,
                                                                                                                   id, emailAddress, unitOfWork));
                                }
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                exceptionLogger.Log(ex, true, false);
            }
        }

        /// <summary>
        /// Trims the user's general list, upserts the shared location row, registers the location
        /// with the ZentaNor adapter, and then upserts the user's list entry with the current UTC
        /// ticks.
        /// </summary>
        private void AddOrUpdateCommonRecentLocation(RecentLocationStorageInfo item, string userId, IUnitOfWork unitOfWork)
        {
            if (StorageItemTypeHelper.CanBeRecentLocation(item.StorageItemInfo.ItemType))
            {
                // The count is taken before the new entry is written, so it covers only entries
                // already stored.
                var countRecords = unitOfWork.CommonRecentLocationsRepository.Count(x => x.UserId == userId);
                if (countRecords > MaxRecentCount)
                {
                    // Example: 13 stored entries gives 3 passes, each re-querying and deleting the
                    // oldest remaining entry by UpdatedUtcTicks.
                    var needToDelete = countRecords - MaxRecentCount;
                    for (var i = 0; i < needToDelete; i++)
                    {
                        var record = unitOfWork.CommonRecentLocationsRepository.Include(x => x.RecentLocation).Get(x => x.UserId == userId, q => q.OrderBy(z => z.UpdatedUtcTicks)).FirstOrDefault();
                        if (record != null)
                        {
                            unitOfWork.CommonRecentLocationsRepository.Delete(record.Id);
                            // Each eviction may free the shared location row, so it is cleaned up
                            // right away.
                            RemoveNotUsedRecentLocation(record.RecentLocation.LocationId, unitOfWork);
                        }
                    }
                }

                // SingleOrDefault expects at most one entry per user and location; the Id found
                // here makes the upsert below target that entry instead of adding a duplicate.
                var commonRecentRecord = unitOfWork.CommonRecentLocationsRepository.Get(x => x.UserId == userId && x.RecentLocation.LocationId == item.StorageItemInfo.Id)
                                                   .SingleOrDefault();
                var recentLocation = new RecentLocationEntity
                {
                    LocationId = item.StorageItemInfo.Id,
                    LocationIdentifier = item.StorageItemInfo.Identifier,
                    LocationName = item.StorageItemInfo.Name,
                    LocationType = (int)item.StorageItemInfo.ItemType,
                    LocationPath = item.Path,
                };

                // Shared row is written first so the list entry below can reference it; its name
                // and path reflect the refresh done by UpdateStorageItemName.
                unitOfWork.RecentLocationRepository.Upsert(recentLocation);

                zentaNorAdapter.RegisterRecentLocation(userId, item);

                // Guid.Empty is passed as the Id when no entry matched, and UpdatedUtcTicks moves
                // the entry to the front of the newest-first reads.
                unitOfWork.CommonRecentLocationsRepository.Upsert(new CommonRecentLocationEntity
                {
                    Id = commonRecentRecord?.Id ?? Guid.Empty,
                    UserId = userId,
                    UpdatedUtcTicks = DateTime.UtcNow.Ticks,
                    RecentLocation = recentLocation,
                });
            }
        }

        /// <summary>
        /// Updates an existing suggestion entry in place or inserts a new one with its shared
        /// location row; only inserts can raise the count, so only they trigger a trim.
        /// </summary>
        private void AddOrUpdateSuggestiveRecentLocation(RecentLocationStorageInfo item, bool saveLocationWithProfile, string userId, string emailAddress, IUnitOfWork unitOfWork)
        {
            var suggestiveRecentRecord = unitOfWork.SuggestedRecentLocationsRepository.Get(x => x.UserId == userId && x.EmailAddress == emailAddress && x.RecentLocation.LocationId == item.StorageItemInfo.Id)
                                                   .SingleOrDefault();

            if (suggestiveRecentRecord != null)
            {
                // When ShouldUpdateTicks is false the entry keeps its place in the newest-first
                // order.
                suggestiveRecentRecord.UpdatedUtcTicks = item.ShouldUpdateTicks ? DateTime.UtcNow.Ticks : suggestiveRecentRecord.UpdatedUtcTicks;
                if (saveLocationWithProfile)
                {
                    // Saving with profile overwrites the retained attributes; without it, the
                    // stored attributes and cabinet stay as they were.
                    suggestiveRecentRecord.RetainedAttributes = JsonHelper.OptionsToJson(item.ProfileAttributeValues);
                    // An empty cabinet id never clears a stored one.
                    if (!string.IsNullOrEmpty(item.CabinetId))
                    {
                        suggestiveRecentRecord.CabinetId = item.CabinetId;
                    }
                }

                unitOfWork.SuggestedRecentLocationsRepository.Upsert(suggestiveRecentRecord);
            }
            else
            {
                // Location fields are written from the item's current values; unlike the update
                // branch, which leaves the shared row unchanged.
                var recentLocation = new RecentLocationEntity()
                {
                    LocationId = item.StorageItemInfo.Id,
                    LocationIdentifier = item.StorageItemInfo.Identifier,
                    LocationName = item.StorageItemInfo.Name,
                    LocationType = (int)item.StorageItemInfo.ItemType,
                    LocationPath = item.Path,
                };

                unitOfWork.RecentLocationRepository.Upsert(recentLocation);

                // When the profile isn't saved, cabinet and attributes are stored as empty
                // strings, which the cabinet filter in GetLastSuggestedWorkspace won't match.
                unitOfWork.SuggestedRecentLocationsRepository.Insert(new SuggestedRecentLocationEntity
                {
                    UserId = userId,
                    UpdatedUtcTicks = DateTime.UtcNow.Ticks,
                    EmailAddress = emailAddress,
                    RecentLocation = recentLocation,
                    CabinetId = saveLocationWithProfile ? item.CabinetId : string.Empty,
                    RetainedAttributes = saveLocationWithProfile ? JsonHelper.OptionsToJson(item.ProfileAttributeValues) : string.Empty,
                });

                // Runs after the insert, so the count includes the new entry; being newest, it is
                // not among those evicted.
                RemoveOldSuggestiveItems(userId, emailAddress, unitOfWork);
            }
        }

        /// <summary>
        /// Deletes the oldest suggestion entries for one user and email address until
        /// MaxRecentCount remain, freeing shared location rows as they lose their last reference.
        /// </summary>
        private void RemoveOldSuggestiveItems(string userId, string emailAddress, IUnitOfWork unitOfWork)
        {
            var countRecords = unitOfWork.SuggestedRecentLocationsRepository.Count(suggestiveLocation => suggestiveLocation.UserId == userId && suggestiveLocation.EmailAddress == emailAddress);
            if (countRecords > MaxRecentCount)
            {
                var needToDelete = countRecords - MaxRecentCount;
                // Example: 12 entries after an insert gives 2 passes, each deleting the current
                // oldest by UpdatedUtcTicks.
                for (var i = 0; i < needToDelete; i++)
                {
                    var record = unitOfWork.SuggestedRecentLocationsRepository.Get(x => x.UserId == userId && x.EmailAddress == emailAddress, q => q.OrderBy(z => z.UpdatedUtcTicks)).FirstOrDefault();
                    if (record != null)
                    {
                        unitOfWork.SuggestedRecentLocationsRepository.Delete(record.Id);
                        RemoveNotUsedRecentLocation(record.RecentLocation.LocationId, unitOfWork);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the shared location row only when neither list holds any reference to it.
        /// </summary>
        private void RemoveNotUsedRecentLocation(string locationId, IUnitOfWork unitOfWork)
        {
            // These checks span all users, so a location still in another user's list keeps its
            // row.
            var commonRecordExist = unitOfWork.CommonRecentLocationsRepository.Any(x => x.RecentLocation.LocationId == locationId);
            var suggestiveRecordExist = unitOfWork.SuggestedRecentLocationsRepository.Any(x => x.RecentLocation.LocationId == locationId);
            if (!commonRecordExist && !suggestiveRecordExist)
            {
                unitOfWork.RecentLocationRepository.Delete(locationId);
            }
        }

        /// <summary>
        /// Replaces the item's name with the one the ZentaNor adapter reports, then rewrites the
        /// last segment of its path to that name; failed lookups and other item types keep the
        /// existing name.
        /// </summary>
        private void UpdateStorageItemName(RecentLocationStorageInfo item, string operationId = null)
        {
            // Cabinets are looked up as cabinets; container, folder, search, NdClick and matter
            // items are all looked up as containers, and their name comes from DocInfo.
            switch (item.StorageItemInfo.ItemType)
            {
                case StorageItemType.LocalCabinet:
                case StorageItemType.Cabinet:
                    var cabinet = zentaNorAdapter.GetCabinetInfo(item.StorageItemInfo.Id, operationId);
                    if (cabinet.IsSuccessful)
                    {
                        item.StorageItemInfo.Name = cabinet.Result.Name;
                    }

                    break;
                case StorageItemType.Container:
                case StorageItemType.Folder:
                case StorageItemType.Search:
                case StorageItemType.NdClick:
                case StorageItemType.Matter:
                    var folder = zentaNorAdapter.GetContainerInfo(item.StorageItemInfo.Id, operationId);
                    if (folder.IsSuccessful)
                    {
                        item.StorageItemInfo.Name = folder.Result.DocInfo.Name;
                    }

                    break;
            }

            // Null or empty paths are left alone.
            if (!string.IsNullOrEmpty(item.Path))
            {
                item.Path = UpdatePathContainerNameIfDifferent(item.Path, item.StorageItemInfo.Name);
            }
        }

        /// <summary>
        /// Swaps the text after the last backslash for the new name when it differs. Example:
        /// "A\B\Old" with "New" finds the backslash at 3, cuts at 4 and returns "A\B\New"; a path
        /// with no backslash cuts at 0 and is replaced entirely by the name.
        /// </summary>
        private string UpdatePathContainerNameIfDifferent(string fullPath, string newContainerName)
        {
            var lasrIndex = fullPath.LastIndexOf(@"\", StringComparison.Ordinal) + 1;
            var pathContainerName = fullPath.Substring(lasrIndex);
            if (!pathContainerName.Equals(newContainerName, StringComparison.Ordinal))
            {
                // Remove drops everything from the cut point on, and Insert appends the new name
                // at that same point.
                return fullPath.Remove(lasrIndex).Insert(lasrIndex, newContainerName);
            }

            return fullPath;
        }
    }
}
