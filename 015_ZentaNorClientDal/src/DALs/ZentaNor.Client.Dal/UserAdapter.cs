/*
 * Reads and writes the signed-in user's id and profile, using a unit of work resolved from the
 * injection container for each operation, while the base class holds the storage and remote-lookup
 * logic. The current user id is stored as the "CurrentUser" setting and is also cached in static
 * fields shared by every instance, all guarded by one static lock. SaveCurrentUserData replaces
 * that cache after a successful save, or clears it when given null. Profile reads use the local
 * users repository and refresh an entry from the remote adapter when it is missing or older than
 * CacheLifeTime minutes, then map it to an EchoingUserInfo.
 */
using System;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Client.DTO;
using ZentaNor.Client.Dal.Entities;
using ZentaNor.Decorators.Contract;
using ZentaNor.Client.Common.Contracts;

namespace ZentaNor.Client.Dal
{
    public class UserAdapter: UserAdapterBase, IUserAdapter
    {
        public UserAdapter(IZentaNorAdapter documentsAdapter, IInjectionContainer container, 
            IAuthenticationStorageAdapter authenticationStorageAdapter): base(documentsAdapter)
        {
            this.container = container;
            this.authenticationStorageAdapter = authenticationStorageAdapter;
        }

        [TraceLogCall]
        public OperationResult<string> GetCurrentUserId()
        {
            // The lock is static, so the cache check and fill are atomic across all instances, and
            // concurrent callers wait while the first caller reads storage.
            lock (currentUserIdLocker)
            {
                if (currentUserIdInitialized)
                {
                    // A cached null, set by SaveCurrentUserData(null), reports NotFound with an
                    // empty string and does not query storage again until the next save.
                    if (currentUserId == null)
                        return new OperationResult<string>
                                   { Status = OperationStatus.NotFound, Result = string.Empty };
                    return currentUserId.ToOperationResult();
                }

                // The first read goes to the settings store, and the continuation records the id
                // in the static cache so later calls skip the unit of work.
                return GetCurrentUserIdImpl().ContinueWith(id =>
                {
                    CacheCurrentUserId(id);
                    return id;
                });
            }
        }

        [TraceLogCall]
        public OperationResult<UserInfo> GetCurrentUserInfo()
        {
            using (IUnitOfWork unitOfWork = container.Resolve<IUnitOfWork>())
            {
                // This reads the id straight from storage rather than from the static cache, and
                // it does not fill the cache.
                return GetCurrentUserId(unitOfWork).ContinueWith(id => GetUserInfoEntity(unitOfWork, id))
                                                   .ContinueWith<UserInfoEntity, UserInfo>(info => GetEchoingUserInfoDto(info));
            }
            
        }

        [TraceLogCall]
        public OperationResult<UserInfo> GetUserInfo(string id)
        {
            using (var unitOfWork = container.Resolve<IUnitOfWork>())
            {
                return GetUserInfoEntity(unitOfWork, id).ContinueWith<UserInfoEntity, UserInfo>(info => GetEchoingUserInfoDto(info));
            }
        }

        [TraceLogCall]
        public OperationResult<bool> SaveCurrentUserData(NdUserInfo userInfo)
        {
            lock (currentUserIdLocker)
            {
                // A null userInfo means sign-out: the stored authentication info is reset and a
                // null id is cached, so later GetCurrentUserId calls return NotFound.
                if (userInfo == null)
                {
                    authenticationStorageAdapter.ResetCurrentUserInfo();
                    CacheCurrentUserId(null);
                    return true.ToOperationResult();
                }

                // The cache is updated only when the save reports true, so a failed save keeps the
                // previously cached id.
                var result = SaveCurrentUserDataImpl(userInfo).Result;
                if (result)
                    CacheCurrentUserId(userInfo.Id);
                return result.ToOperationResult();
            }
        }

        [TraceLogCall]
        private OperationResult<string> GetCurrentUserIdImpl()
        {
            using (var unitOfWork = container.Resolve<IUnitOfWork>())
            {
                return GetCurrentUserId(unitOfWork);
            }
        }
        [TraceLogCall]
        private OperationResult<bool> SaveCurrentUserDataImpl(NdUserInfo userInfo)
        {
            using (var unitOfWork = container.Resolve<IUnitOfWork>())
            {
                return SaveCurrentUserData(unitOfWork, userInfo);
            }
        }

        [TraceLogCall]
        private void CacheCurrentUserId(string userId)
        {
            // The flag is set even for a null id, so readers trust the cached value instead of
            // reloading it. Callers already hold currentUserIdLocker.
            currentUserIdInitialized = true;
            currentUserId = userId;
        }

        #region UserAdapter.field

        private readonly IInjectionContainer container;
        private readonly IAuthenticationStorageAdapter authenticationStorageAdapter;

        #endregion

        #region UserAdapter.static

        static UserAdapter()
        {
            UserAdapter.currentUserIdLocker = new object();
            UserAdapter.currentUserIdInitialized = false;
        }

        private static readonly object currentUserIdLocker;
        private static bool currentUserIdInitialized;
        private static string currentUserId;

        #endregion
    }

    public abstract class UserAdapterBase
    {
        private const string CurrentUserSettingId = "CurrentUser";

        private readonly IZentaNorAdapter zentaNorAdapter;

        protected UserAdapterBase(IZentaNorAdapter documentsAdapter)
        {
            zentaNorAdapter = documentsAdapter;
        }

        /// <summary>
        /// Lifetime in minutes of a stored user entry before GetUserInfoEntity fetches it again.
        /// With the default of 0, any entry stored in an earlier tick counts as expired.
        /// </summary>
        public int CacheLifeTime { get; set; }

        /// <summary>
        /// Reuses the stored entity when one exists, so it keeps its own IsDefaultSortByKey value;
        /// a new entity starts with true. The entity is not persisted here, so callers must upsert
        /// it.
        /// </summary>
        private UserInfoEntity UpdateNdUserInfoProperties(IUnitOfWork unitOfWork, NdUserInfo userInfo)
        {
            var userInfoEntity = unitOfWork.UsersRepository.GetById(userInfo.Id) ??
                                 new UserInfoEntity { IsDefaultSortByKey = true };
            userInfoEntity.DisplayName = userInfo.DisplayName;
            userInfoEntity.Email = userInfo.Email;
            userInfoEntity.UserId = userInfo.Id;
            userInfoEntity.Organization = userInfo.Organization;
            userInfoEntity.UpdatedUtcTicks = DateTime.UtcNow.Ticks;
            return userInfoEntity;
        }

        #region Helpers

        protected EchoingUserInfo GetEchoingUserInfoDto(UserInfoEntity userInfoEntity)
        {
            if (userInfoEntity == null)
                throw new ArgumentNullException(nameof(userInfoEntity));
            
            // UpdatedUtcTicks is stored as UTC ticks and is shown in local time.
            EchoingUserInfo userInfo = new EchoingUserInfo
                                       {
                                           Id = userInfoEntity.UserId,
                                           Email = userInfoEntity.Email,
                                           DisplayName = userInfoEntity.DisplayName,
                                           Organization = userInfoEntity.Organization,
                                           Updated = new DateTime(userInfoEntity.UpdatedUtcTicks, DateTimeKind.Utc).ToLocalTime(),
                                           IsDefaultSearchByKey = userInfoEntity.IsDefaultSortByKey
                                       };
            return userInfo;
        }

        #endregion

        #region Authentication

        protected OperationResult<string> GetCurrentUserId(IUnitOfWork unitOfWork)
        {
            var setting = unitOfWork.SettingsRepository.GetById(CurrentUserSettingId);

            // Reports NotFound when the setting is missing or its value is empty; Result then
            // carries that empty value, or null when there is no setting.
            return setting.NullCheck(i => !string.IsNullOrEmpty(i.Value))
                       ? setting.Value.ToOperationResult()
                       : new OperationResult<string> { Status = OperationStatus.NotFound, Result = setting?.Value };
        }
        #endregion

        #region User

        protected OperationResult<bool> SaveCurrentUserData(IUnitOfWork unitOfWork, NdUserInfo userInfo)
        {
            try
            {
                var userInfoEntity = UpdateNdUserInfoProperties(unitOfWork, userInfo);

                // The setting row is created on the first save and overwritten on later saves.
                var userSetting = unitOfWork.SettingsRepository.GetById(CurrentUserSettingId) ??
                                  new SettingInfoEntity { SettingId = CurrentUserSettingId };
                userSetting.Value = userInfoEntity.UserId;

                // Both upserts share one transaction scope. Any exception, including one from the
                // earlier lookups, is turned into false rather than thrown.
                unitOfWork.PerformInTransactionScope(() =>
                {
                    unitOfWork.SettingsRepository.Upsert(userSetting);
                    unitOfWork.UsersRepository.Upsert(userInfoEntity);
                });
                return true.ToOperationResult();
            }
            catch
            {
                return false.ToOperationResult();
            }
        }

        protected OperationResult<UserInfoEntity> GetUserInfoEntity(IUnitOfWork unitOfWork, string id)
        {
            var userInfoEntity = unitOfWork.UsersRepository.GetById(id);
            // Example: with CacheLifeTime 30, an entry updated 31 minutes ago fails the check and
            // is refetched, while one updated 29 minutes ago is returned as stored.
            if (userInfoEntity == null || userInfoEntity.UpdatedUtcTicks + TimeSpan.FromMinutes(CacheLifeTime).Ticks <
                DateTime.UtcNow.Ticks)
            {
                var result = zentaNorAdapter.GetUserInfo(id);
                if (result?.IsSuccessful == true)
                {
                    // A successful remote result overwrites the local fields and refreshes the
                    // timestamp; this upsert runs outside any transaction scope.
                    userInfoEntity = UpdateNdUserInfoProperties(unitOfWork, result.Result);
                    unitOfWork.UsersRepository.Upsert(userInfoEntity);
                    return userInfoEntity.ToOperationResult();
                }
                // A remote NotFound falls through and returns the stored entity, which may be
                // stale or null. Other failures are passed on as an empty result carrying the
                // remote status.
                if (result == null || result.Status != OperationStatus.NotFound) return result.ToEmptyResult<UserInfoEntity>();
            }
            return userInfoEntity.ToOperationResult();
        }

        #endregion
    }
}
