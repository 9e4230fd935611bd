/*
 * Keeps one cached membership result and refreshes it piece by piece. Each requested Membership
 * and OptionalAttributes value gets its own expiry, held in two
 * PartialCachingControlAttributesCollection fields. The attribute lists of a call are found among
 * its method arguments by type. CheckIsActual compares them with the attributes still marked
 * actual. UpdateCachedResult merges a new result into the cached model and then stamps an expiry
 * on the attributes just fetched, and InvalidateCachedData expires the listed attributes. Once a
 * cached model exists, the merge refreshes only the parts the call asked for, so data fetched
 * earlier with other attributes stays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;
using DecoratorAddin.Decorators;

namespace ZentaNor.Decorators.Caching.CacheDataManagers
{
    public class MembershipModelCacheDataManager : BaseCacheDataManager
    {
        /// <summary>
        /// Both collections start empty, so no attribute counts as actual until UpdateCachedResult
        /// has run at least once.
        /// </summary>
        public MembershipModelCacheDataManager()
        {
            optionalAttributesCacheExpirationDateInfoes = new PartialCachingControlAttributesCollection<OptionalAttributes>();
            membershipAttributesCacheExpirationDateInfoes = new PartialCachingControlAttributesCollection<Membership>();
        }

        /// <summary>
        /// Expiry per OptionalAttributes value; filled in UpdateCachedResult, cleared in
        /// InvalidateCachedData and read in CheckIsActual.
        /// </summary>
        private PartialCachingControlAttributesCollection<OptionalAttributes> optionalAttributesCacheExpirationDateInfoes;
        /// <summary>
        /// Expiry per Membership value, kept the same way as the optional attributes.
        /// </summary>
        private PartialCachingControlAttributesCollection<Membership> membershipAttributesCacheExpirationDateInfoes;

        /// <inheritdoc />
        public override bool CheckIsActual(CallInformation callInfo)
        {
            // A call without such an argument yields an empty list, never null, so the counts
            // below are always defined.
            var callOptionalAttributesArgument = GetPartialCachingControlArgument<List<OptionalAttributes>>(callInfo);
            var callMembershipAttributesArgument = GetPartialCachingControlArgument<List<Membership>>(callInfo);
            var actualOptionallAttributesCache = optionalAttributesCacheExpirationDateInfoes.GetAttributesWithActualData();
            var actualMembershipAttributesCache = membershipAttributesCacheExpirationDateInfoes.GetAttributesWithActualData();

            // Intersect returns distinct values. For example, a request for [UserInfo,
            // Repositories] with only UserInfo still actual gives 1, not 2, so the check fails.
            var optionalAttributesResultCount = actualOptionallAttributesCache.Intersect(callOptionalAttributesArgument).Count();
            var membershipAttributesResultCount = actualMembershipAttributesCache.Intersect(callMembershipAttributesArgument).Count();
            // Holds only when a result is cached and every requested attribute in both lists is
            // still actual. With both lists empty the counts are 0 and 0, so any cached result
            // qualifies.
            return CachedMethodResult != null && optionalAttributesResultCount == callOptionalAttributesArgument.Count() && membershipAttributesResultCount == callMembershipAttributesArgument.Count();
        }

        /// <inheritdoc />
        public override void UpdateCallInfo(CallInformation callInfo)
        {
        }

        /// <inheritdoc />
        public override void UpdateCachedResult(CallInformation callInfo, object result, int lifeTime)
        {
            var callOptionalAttributesArgument = GetPartialCachingControlArgument<List<OptionalAttributes>>(callInfo);
            var callMembershipAttributesArgument = GetPartialCachingControlArgument<List<Membership>>(callInfo);

            // A result that is not an OperationResult<MembershipModel> reaches the merge as null
            // through the as cast.
            UpdateMembershipModel(result as OperationResult<MembershipModel>, callMembershipAttributesArgument, callOptionalAttributesArgument);

            // The expiry uses the local clock; for example, lifeTime 60 marks the attributes
            // actual for sixty seconds from now.
            var attributesExpirationDate = DateTime.Now.AddSeconds(lifeTime);
            // Optional attributes that depend on repositories are left out when repositories were
            // not fetched, so they are not marked actual.
            optionalAttributesCacheExpirationDateInfoes.UpdateAttributesExpirationDate(ExcludeIncorrectOptionalAttributes(callOptionalAttributesArgument, callMembershipAttributesArgument), attributesExpirationDate);
            membershipAttributesCacheExpirationDateInfoes.UpdateAttributesExpirationDate(callMembershipAttributesArgument, attributesExpirationDate);
        }

        /// <inheritdoc />
        public override bool InvalidateCachedData(CallInformation callInfo)
        {
            var callOptionalAttributesArgument = GetPartialCachingControlArgument<List<OptionalAttributes>>(callInfo);
            var callMembershipAttributesArgument = GetPartialCachingControlArgument<List<Membership>>(callInfo);

            // A call naming no attributes returns true at once and leaves both collections
            // untouched.
            if (!callOptionalAttributesArgument.Any() && !callMembershipAttributesArgument.Any())
            {
                return true;
            }

            optionalAttributesCacheExpirationDateInfoes.InvalidateAttributesData(callOptionalAttributesArgument);
            membershipAttributesCacheExpirationDateInfoes.InvalidateAttributesData(callMembershipAttributesArgument);
            // True only when no attribute in either collection is still actual after the listed
            // ones have been expired.
            return !optionalAttributesCacheExpirationDateInfoes.GetAttributesWithActualData().Any() && !membershipAttributesCacheExpirationDateInfoes.GetAttributesWithActualData().Any();
        }

        private void UpdateMembershipModel(OperationResult<MembershipModel> requestOperationResult, List<Membership> membershipAttributesArgument, List<OptionalAttributes> optionalAttributesArgument)
        {
            // If the cache is empty we simply assign the represented instance to the cache
            if ((CachedMethodResult as OperationResult<MembershipModel>)?.Result == null)
            {
                CachedMethodResult = requestOperationResult;
                return;
            }

            var cachedModel = (CachedMethodResult as OperationResult<MembershipModel>)?.Result;
            var requestModel = requestOperationResult?.Result;

            UpdateUserInfo(cachedModel, requestModel, membershipAttributesArgument);
            UpdateRepositories(cachedModel, requestModel, membershipAttributesArgument, optionalAttributesArgument);
        }

        private void UpdateRepositories(MembershipModel cachedModel, MembershipModel requestModel, List<Membership> membershipAttributesArgument, List<OptionalAttributes> optionalAttributesArgument)
        {
            // Without Repositories in the request, the cached repositories stay exactly as they
            // were.
            if (!membershipAttributesArgument.Contains(Membership.Repositories))
            {
                return;
            }

            // If the cache is empty we simply assign the value from the request
            if (cachedModel?.Repositories == null)
            {
                cachedModel.Repositories = requestModel.Repositories;
                return;
            }

            // Cached repositories are matched to the request by Guid string equality. Those
            // missing from the request are kept unchanged.
            foreach (var cachedModelRepository in cachedModel.Repositories)
            {
                var requestModelRepository = requestModel.Repositories.FirstOrDefault(i => string.Equals(cachedModelRepository.Guid, i.Guid));
                if (requestModelRepository == null)
                {
                    continue;
                }

                cachedModelRepository.Name = requestModelRepository.Name;
                cachedModelRepository.Guid = requestModelRepository.Guid;
                cachedModelRepository.Options = requestModelRepository.Options;
                cachedModelRepository.Options2 = requestModelRepository.Options2;
                cachedModelRepository.AdminType = requestModelRepository.AdminType;
                cachedModelRepository.UserType = requestModelRepository.UserType;
                cachedModelRepository.BlockchainIntegration = requestModelRepository.BlockchainIntegration;
                cachedModelRepository.RemoveNDBrandingFromEmails = requestModelRepository.RemoveNDBrandingFromEmails;
                // The cabinet lists are replaced only when Cabinets was requested; otherwise the
                // cached cabinets stay.
                UpdateModelIfAttributeExist(() => UpdateCabinets(cachedModelRepository, requestModelRepository, membershipAttributesArgument, optionalAttributesArgument), membershipAttributesArgument, Membership.Cabinets);
                // CustomAttributes are copied only when the MyRepositories_LegalHold optional
                // attribute was part of the call.
                UpdateModelIfAttributeExist(() => cachedModelRepository.CustomAttributes = requestModelRepository.CustomAttributes, optionalAttributesArgument, OptionalAttributes.MyRepositories_LegalHold);
            }

            var cachedRepositories = cachedModel.Repositories;
            // New repositories are appended after the updated ones. For example, cached {A, B} and
            // request {B, C} give {A, B, C}, with B refreshed.
            cachedModel.Repositories = cachedRepositories.Concat(requestModel.Repositories.Where(i => !cachedRepositories.Any(c => string.Equals(c.Guid, i.Guid)))).ToList();
        }

        private void UpdateUserInfo(MembershipModel cachedModel, MembershipModel requestModel, List<Membership> membershipAttributesArgument)
        {
            // User info is merged only when UserInfo was requested. Its fields are copied onto the
            // existing cached object instead of replacing it.
            if (membershipAttributesArgument.Contains(Membership.UserInfo))
            {
                // If the cache is empty we simply assign the value from the request
                if (cachedModel?.UserInfo == null)
                {
                    cachedModel.UserInfo = requestModel.UserInfo;
                    return;
                }

                cachedModel.UserInfo.Email = requestModel.UserInfo.Email;
                cachedModel.UserInfo.FirstName = requestModel.UserInfo.FirstName;
                cachedModel.UserInfo.Guid = requestModel.UserInfo.Guid;
                cachedModel.UserInfo.Initial = requestModel.UserInfo.Initial;
                cachedModel.UserInfo.LastName = requestModel.UserInfo.LastName;
                cachedModel.UserInfo.UserOptions = requestModel.UserInfo.UserOptions;

                // Groups are overwritten only when UserInfo_Groups was also requested, so cached
                // groups survive calls that did not fetch them.
                UpdateModelIfAttributeExist(() => cachedModel.UserInfo.Groups = requestModel.UserInfo.Groups, membershipAttributesArgument, Membership.UserInfo_Groups);
            }
        }

        private void UpdateCabinets(RepositoryInformation cachedModelRepository, RepositoryInformation requestModelRepository, List<Membership> membershipAttributesArgument, List<OptionalAttributes> optionalAttributesArgument)
        {
            // When Cabinets_DefaultCabinetSaveDisabled was not requested, each incoming cabinet
            // takes DefaultCabinet from the cached cabinet with the same Guid, or false if there
            // is none. This changes the request's own cabinet objects before they are stored.
            if (!optionalAttributesArgument.Contains(OptionalAttributes.Cabinets_DefaultCabinetSaveDisabled))
            {
                foreach (var requestModelCabinet in requestModelRepository.Cabinets)
                {
                    var cachedCabinet = cachedModelRepository.Cabinets.FirstOrDefault(i => string.Equals(requestModelCabinet.Guid, i.Guid));
                    requestModelCabinet.DefaultCabinet = cachedCabinet?.DefaultCabinet ?? false;
                }
            }

            // The whole list is replaced, so cabinets missing from the request are dropped, unlike
            // repositories, which are merged.
            cachedModelRepository.Cabinets = requestModelRepository.Cabinets;
        }

        // lets request model and cache will be synchronized
        private void UpdateModelIfAttributeExist<T>(Action actionToUpdateModel, List<T> attributesArgument, T requiredAttribute)
        {
            if (attributesArgument.Contains(requiredAttribute))
            {
                actionToUpdateModel.Invoke();
            }
        }

        private T GetPartialCachingControlArgument<T>(CallInformation callInfo) where T : class, new()
        {
            var collectionOfOptionalAttributesType = typeof(T);
            // Takes the first non-null argument whose runtime type is assignable to T, so the cast
            // cannot fail.
            var control = callInfo.MethodArguments.FirstOrDefault(i => i != null && collectionOfOptionalAttributesType.IsAssignableFrom(i.GetType())) as T;
            if (control == null)
            {
                // A new empty instance stands for an absent argument.
                control = new T();
            }

            return control;
        }

        private IEnumerable<OptionalAttributes> ExcludeIncorrectOptionalAttributes(IEnumerable<OptionalAttributes> optionalAttributesAttributes, IEnumerable<Membership> membershipAttributes)
        {
            var result = optionalAttributesAttributes.ToList();
            // Applies only when some membership attributes were named and Repositories was not
            // among them. With an empty membership list, nothing is removed.
            if (membershipAttributes.Any() && !membershipAttributes.Contains(Membership.Repositories))
            {
                result.Remove(OptionalAttributes.MyRepositories_Options2);
                result.Remove(OptionalAttributes.MyRepositories_LegalHold);
                result.Remove(OptionalAttributes.Cabinets_DefaultCabinetSaveDisabled);
            }

            return result;
        }
    }
}
