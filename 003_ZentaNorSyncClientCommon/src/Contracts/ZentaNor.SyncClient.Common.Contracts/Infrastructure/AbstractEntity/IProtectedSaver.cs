using System;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.Infrastructure.Models;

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
