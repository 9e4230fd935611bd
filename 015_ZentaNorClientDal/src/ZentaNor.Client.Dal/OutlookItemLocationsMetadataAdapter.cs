/*
 * Stores and reads per-user location metadata for emails, keeping one repository row per
 * LocationModel serialized to JSON. Every public method takes the same instance lock, so calls
 * through one adapter run one at a time. Each call resolves its own IUnitOfWork from the container
 * and disposes it before returning. Saving replaces a user's rows for an email, and reading
 * reports both whether the email has rows at all and whether any belong to the caller.
 */
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Dal.Entities;
using ZentaNor.Client.Dal.Helpers;
using ZentaNor.Decorators.Contract;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Dal
{
    public class OutlookItemLocationsMetadataAdapter : IOutlookItemLocationsMetadataAdapter
    {
        private readonly IInjectionContainer container;
        /// <summary>
        /// Shared by all four public methods, so a read can't see a save half-done through this
        /// adapter.
        /// </summary>
        private readonly object locker = new object();

        #region Constructors

        public OutlookItemLocationsMetadataAdapter(IInjectionContainer container)
        {
            this.container = container;
        }

        #endregion Constructors

        #region IOutlookItemLocationsMetadataAdapter implementation

        [ITraceLogCallDecorator]
        public void SaveEmailLocationsMetadata(string emailId, List<LocationModel> locationsMetadata, string userId, bool treatAsOutgoing)
        {
            Guard.NotNullOrEmpty(() => emailId, emailId);
            Guard.ArgumentNotNull(() => userId, userId);

            lock (locker)
            {
                using (var unitOfWork = container.Resolve<IUnitOfWork>())
                    unitOfWork.PerformInTransactionScope(() =>
                    {
                        // Deleting before inserting, inside one transaction scope, makes each save
                        // a full replacement; an empty list leaves the user with no rows for this
                        // email.
                        unitOfWork.OutlookItemLocationsMetadataRepository.DeleteMany(entity => entity.UserId == userId && entity.EmailId == emailId);

                        foreach (var loc in locationsMetadata)
                        {
                            var entity = new OutlookItemLocationMetadataEntity
                            {
                                UserId = userId,
                                EmailId = emailId,
                                Metadata = JsonHelper.OptionsToJson(loc),
                                TreatAsOutgoing = treatAsOutgoing
                            };

                            unitOfWork.OutlookItemLocationsMetadataRepository.Insert(entity);
                        }
                    });
            }
        }

        [ITraceLogCallDecorator]
        public ObtainEmailLocationsResult GetEmailLocationsMetadata(string emailId, string userId)
        {
            lock (locker)
            {
                // Failed survives only when no row exists for this email under any user; the list
                // then stays empty and the flag null.
                var result = ObtainEmailLocationsState.Failed;
                var resultLocations = new List<LocationModel>();
                bool? treatAsOutgoing = null;

                if (!string.IsNullOrWhiteSpace(userId))
                {
                    using (var unitOfWork = container.Resolve<IUnitOfWork>())
                    {
                        // Querying by email alone and then filtering by user in memory tells an
                        // unknown email apart from one stored only for other users.
                        var entities = unitOfWork.OutlookItemLocationsMetadataRepository.Get(entity => entity.EmailId == emailId)
                            .ToList();
                        if (entities.Any())
                        {
                            var locations = entities.Where(entity => entity.UserId == userId)
                                .Select(entity =>
                                {
                                    // Runs while ToList enumerates; the flag turns true if any of
                                    // the user's rows has it set and is never set to false, so it
                                    // otherwise stays null.
                                    treatAsOutgoing = entity.TreatAsOutgoing ? true : treatAsOutgoing;
                                    return JsonHelper.JsonToOptions<LocationModel>(entity.Metadata);
                                }).ToList();
                            if (locations.Any())
                                resultLocations.AddRange(locations);
                            // Example: the email has two rows, both for user B, and user A asks,
                            // so the result is DifferentUser with an empty list.
                            result = locations.Any() ? ObtainEmailLocationsState.Successed : ObtainEmailLocationsState.DifferentUser;
                        }
                    }
                }
                else
                    result = ObtainEmailLocationsState.DifferentUser;
                return new ObtainEmailLocationsResult(result, resultLocations, treatAsOutgoing);
            }
        }

        [ITraceLogCallDecorator]
        public void DeleteEmailLocationsMetadata(string emailId, string userId)
        {
            lock (locker)
            {
                using (var unitOfWork = container.Resolve<IUnitOfWork>())
                    unitOfWork.OutlookItemLocationsMetadataRepository.DeleteMany(i => i.UserId == userId && i.EmailId == emailId);
            }
        }

        [ITraceLogCallDecorator]
        public List<string> GetIdsOfEmailsToSave(string userId)
        {
            lock (locker)
                using (var unitOfWork = container.Resolve<IUnitOfWork>())
                    return unitOfWork.OutlookItemLocationsMetadataRepository.Get(i => i.UserId == userId)
                            .Select(i => i.EmailId).ToList();
        }

        #endregion
    }
}
