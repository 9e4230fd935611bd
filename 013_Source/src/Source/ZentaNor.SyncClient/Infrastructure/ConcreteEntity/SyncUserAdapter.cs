/*
 * Serves the current user's information from a process-wide cache backed by the protected saver.
 * The first read loads from the saver and marks the cache as initialized even when the saver
 * returns null, so a missing user is cached as null and is not reloaded. Saving first writes to
 * the saver, or resets it when given null, and then refreshes the cache. One static lock covers
 * every read and write, so the cached value and the flag always change together.
 */
using System;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using NdUserInfo = ZentaNor.Rest.Client.DTO.NdUserInfo;

namespace ZentaNor.SyncClient.Infrastructure.ConcreteEntity
{
    public class SyncUserAdapter : IUserAdapter
    {
        /// <summary>
        /// Static like the cache it guards, so all adapter instances share one cache and one lock.
        /// </summary>
        private static readonly object userInfoLock = new object();

        private static UserInfo cachedUserInfo;
        private static bool isUserInfoInitialized;

        private readonly IProtectedSaver saver;

        public SyncUserAdapter(IProtectedSaver saver)
        {
            this.saver = saver;
        }

        public OperationResult<string> GetCurrentUserId()
        {
            lock (userInfoLock)
            {
                if (!isUserInfoInitialized)
                {
                    GetAndCacheCurrentUserInfo();
                }

                // Succeeds with a null id when no user is stored.
                return OperationResult.Successful(cachedUserInfo?.Id);
            }
        }

        public OperationResult<UserInfo> GetCurrentUserInfo()
        {
            lock (userInfoLock)
            {
                if (!isUserInfoInitialized)
                {
                    GetAndCacheCurrentUserInfo();
                }

                return OperationResult.Successful(cachedUserInfo);
            }
        }

        public OperationResult<UserInfo> GetUserInfo(string id)
        {
            throw new NotSupportedException();
        }

        public OperationResult<bool> SaveCurrentUserData(NdUserInfo userInfo)
        {
            lock (userInfoLock)
            {
                // Persisting comes before caching, so if the saver throws, the cache keeps its
                // previous value.
                PersistUserInfo(userInfo);
                CacheUserInfo(userInfo);

                return OperationResultExtensions.ToOperationResult(true);
            }
        }

        private void GetAndCacheCurrentUserInfo()
        {
            var userInfo = saver.GetUserInfo();

            CacheUserInfo(userInfo);
        }

        private void CacheUserInfo(NdUserInfo ndUserInfo)
        {
            // Set even for null input, so after a logout a null user counts as loaded and the
            // saver is not queried again.
            isUserInfoInitialized = true;
            cachedUserInfo = ToUserInfo(ndUserInfo);
        }

        private void PersistUserInfo(NdUserInfo ndUserInfo)
        {
            if (ndUserInfo == null)
            {
                saver.ResetCurrentUserInfo();
            }
            else
            {
                saver.SaveUserInfo(ndUserInfo);
            }
        }

        private UserInfo ToUserInfo(NdUserInfo ndUserInfo)
        {
            if (ndUserInfo == null)
            {
                return null;
            }

            return new UserInfo
            {
                DisplayName = ndUserInfo.DisplayName,
                Email = ndUserInfo.Email,
                Id = ndUserInfo.Id,
                Organization = ndUserInfo.Organization
            };
        }
    }
}
