/*
 * Declares storage and retrieval of the access and refresh tokens with the access token's expiry,
 * the current user info, and the replica info. The tokens are saved together from one refresh
 * response but are read back one at a time.
 */
using System;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using NdRefreshTokenResponse = ZentaNor.Rest.Client.DTO.NdRefreshTokenResponse;
using NdUserInfo = ZentaNor.Rest.Client.DTO.NdUserInfo;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface IProtectedSaver
    {
        string GetAccessToken();
        DateTime GetAccessTokenExpirationDate();
        string GetRefreshToken();
        void SaveTokens(NdRefreshTokenResponse accessTokens);

        void SaveUserInfo(NdUserInfo userInfo);
        NdUserInfo GetUserInfo();
        void ResetCurrentUserInfo();
        void SaveReplica(NdSyncReplicaInfo ndSyncReplicaInfo);
        NdSyncReplicaInfo GetReplica();
    }
}
