/*
 * Holds the signed-in user's credentials and identity. The access token and its expiry live only
 * in memory. The refresh token, encrypted with the injected cryptographer, sits with the current
 * user ID in a key/value table under fixed keys, while profiles and replicas are stored per user
 * ID. A replica lookup falls back to an older isolated-storage XML file whose values are
 * DPAPI-protected, and a replica found there is copied into the database on first read. Each
 * public method opens and disposes its own storage context.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using ZentaNor.SyncClient.Cryptographer;
using NdRefreshTokenResponse = ZentaNor.Rest.Client.DTO.NdRefreshTokenResponse;
using NdUserInfo = ZentaNor.Rest.Client.DTO.NdUserInfo;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class ProtectedSaver : IProtectedSaver
    {
        /// <summary>
        /// Key of the row that holds the logged-in user's ID. A null or blank value means nobody is
        /// logged in.
        /// </summary>
        private const string CurrentUserId = nameof(CurrentUserId);
        private const string RefreshToken = nameof(RefreshToken);
        private const string Root = nameof(Root);
        private const string FileName = "ndSyncWindows.xml";
        /// <summary>
        /// Element and attribute names in the older XML file: Root &gt; ReplicaIds &gt; ReplicaId
        /// elements, each with an Id attribute holding the user ID, the replica ID as text, and
        /// DeviceName and Version attributes.
        /// </summary>
        private const string Replica = "ReplicaId";
        private const string Replicas = "ReplicaIds";
        private const string DeviceName = nameof(DeviceName);
        private const string Version = nameof(Version);
        private const string Id = nameof(Id);
        /// <summary>
        /// Minutes added to a computed expiry, so a token counts as expired two minutes early. Also
        /// used for the fallback expiry.
        /// </summary>
        private const int ExpirationDateCorrection = -2;

        /// <summary>
        /// Entropy passed to ProtectedData.Unprotect; it has to match the entropy used when the XML
        /// values were protected.
        /// </summary>
        private readonly byte[] replicaOptionalEntropy = Encoding.UTF8.GetBytes("REPLICA_ENTROPY_PLACEHOLDER");

        private readonly INdSyncStorageProvider ndSyncStorageProvider;
        private readonly ICryptographer refreshTokenCryptographer;
        private readonly IExceptionLogger exceptionLogger;
        /// <summary>
        /// In-memory token state, lost when the process exits. Only the refresh token is persisted.
        /// </summary>
        private volatile AccessTokenInfo accessTokenInfo = null;

        public ProtectedSaver(INdSyncStorageProvider ndSyncStorageProvider, ICryptographer refreshTokenCryptographer, IExceptionLogger exceptionLogger)
        {
            this.ndSyncStorageProvider = ndSyncStorageProvider;
            this.refreshTokenCryptographer = refreshTokenCryptographer;
            this.exceptionLogger = exceptionLogger;
            accessTokenInfo = new AccessTokenInfo();
        }

        /// <summary>
        /// Null until SaveTokens stores a token.
        /// </summary>
        public string GetAccessToken()
        {
            return accessTokenInfo?.AccessToken;
        }

        /// <summary>
        /// With no stored expiry (before any save, or after SaveTokens(null)), this returns two
        /// minutes before now, a moment that has already passed.
        /// </summary>
        public DateTime GetAccessTokenExpirationDate()
        {
            return accessTokenInfo?.AccessTokenExpirationDate ?? DateTime.Now.AddMinutes(ExpirationDateCorrection);
        }

        public string GetRefreshToken()
        {
            using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                var encryptedToken = ndSyncStorage.AuthenticatedUserInfo.Find(RefreshToken)?.Value;
                // A null or blank stored value is returned as it is, without decrypting.
                return string.IsNullOrWhiteSpace(encryptedToken) ? encryptedToken : refreshTokenCryptographer.Decrypt(encryptedToken);
            }
        }

        /// <summary>
        /// The refresh token is written to storage first, then the in-memory access token and
        /// expiry are replaced. A null response sets the access token and expiry to null.
        /// </summary>
        public void SaveTokens(NdRefreshTokenResponse accessTokens)
        {
            SaveRefreshTokenToStorage(accessTokens?.RefreshToken);

            accessTokenInfo.AccessToken = accessTokens?.AccessToken;
            accessTokenInfo.AccessTokenExpirationDate = CalculateTokenExpirationDate(accessTokens);
        }

        public void SaveUserInfo(NdUserInfo userInfo)
        {
            if (userInfo == null)
            {
                // Throws NullReferenceException, not ArgumentNullException.
                throw new NullReferenceException("User info cannot be null");
            }

            // The profile and the current user ID are committed with one SaveChanges.
            SaveUserInfoToStorage(userInfo);
        }

        public NdUserInfo GetUserInfo()
        {
            // Null when nobody is logged in or the profile row is missing.
            var ndSyncUserInfo = GetNdSyncUserInfoFromStorage();
            return ToNdUserInfo(ndSyncUserInfo);
        }

        public void ResetCurrentUserInfo()
        {
            using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                var userIdEntry = ndSyncStorage.AuthenticatedUserInfo.Find(CurrentUserId);

                // Only the current user ID is cleared; the profile, replica and refresh token rows
                // stay in storage.
                if (string.IsNullOrWhiteSpace(userIdEntry?.Value))
                {
                    return; // When user is logged out already, userId is null
                }

                // Value is set to null because once the user is logged in again it will use this entry instead of adding an new one.
                userIdEntry.Value = null;

                ndSyncStorage.SaveChanges();
            }
        }

        /// <summary>
        /// The database row for the current user comes first; otherwise the XML file is read and
        /// its replica stored in the database, so later calls find the row. Returns null when
        /// nobody is logged in or neither source has a replica.
        /// </summary>
        public NdSyncReplicaInfo GetReplica()
        {
            using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                var currentlyLoggedInUserId = GetCurrentlyLoggedInUserId(ndSyncStorage);

                if (string.IsNullOrWhiteSpace(currentlyLoggedInUserId))
                {
                    return null;
                }

                var ndSyncReplica = ndSyncStorage.NdSyncReplicas.Find(currentlyLoggedInUserId);

                if (ndSyncReplica != null)
                {
                    return new NdSyncReplicaInfo(ndSyncReplica);
                }

                var replicaFromXmlFile = GetNdSyncReplicaFromXmlFile(currentlyLoggedInUserId);

                MigrateNdSyncReplicaToDatabase(replicaFromXmlFile, currentlyLoggedInUserId, ndSyncStorage);

                return replicaFromXmlFile;
            }
        }

        /// <summary>
        /// Nothing is saved, and nothing is reported, when the info is null or nobody is logged in.
        /// </summary>
        public void SaveReplica(NdSyncReplicaInfo ndSyncReplicaInfo)
        {
            if (ndSyncReplicaInfo == null)
            {
                return;
            }

            using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                var currentlyLoggedInUserId = GetCurrentlyLoggedInUserId(ndSyncStorage);

                if (string.IsNullOrWhiteSpace(currentlyLoggedInUserId))
                {
                    return;
                }

                AddOrUpdateNdSyncReplica(currentlyLoggedInUserId, ndSyncReplicaInfo, ndSyncStorage);

                ndSyncStorage.SaveChanges();
            }
        }

        private XDocument LoadInfo()
        {
            // The store is scoped to the user, domain and assembly, so only that combination sees
            // the file.
            using (var iso = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Domain | IsolatedStorageScope.Assembly, null, null))
            {
                if (!iso.FileExists(FileName))
                {
                    return null;
                }

                try
                {
                    using (var stream = new IsolatedStorageFileStream(FileName, FileMode.Open, FileAccess.Read, iso))
                    {
                        return XDocument.Load(stream);
                    }
                }
                catch (XmlException e)
                {
                    // Malformed XML is logged and the file deleted, so later calls return null
                    // instead of failing again. Other I/O exceptions reach the caller.
                    exceptionLogger.Log(e, true, false);
                    iso.DeleteFile(FileName);
                    return null;
                }
            }
        }

        /// <summary>
        /// Finds or adds the row under the RefreshToken key, then stores the value encrypted
        /// through NullCheck.
        /// </summary>
        private void SaveRefreshTokenToStorage(string refreshToken)
        {
            using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                var tokenEntryInStorage = ndSyncStorage.AuthenticatedUserInfo.Find(RefreshToken);

                if (tokenEntryInStorage == null)
                {
                    tokenEntryInStorage = new AuthenticatedUserInfo { Key = RefreshToken };
                    ndSyncStorage.AuthenticatedUserInfo.Add(tokenEntryInStorage);
                }

                tokenEntryInStorage.Value = refreshToken.NullCheck(token => refreshTokenCryptographer.Encrypt(token));

                ndSyncStorage.SaveChanges();
            }
        }

        /// <summary>
        /// ExpiresIn is in seconds. Saved at 12:00:00 with ExpiresIn 3600, the expiry is 13:00:00
        /// minus two minutes, which is 12:58:00.
        /// </summary>
        private DateTime? CalculateTokenExpirationDate(NdRefreshTokenResponse accessTokens)
        {
            if (accessTokens == null)
            {
                return null;
            }

            var expirationDate = DateTime.Now;
            expirationDate = expirationDate.AddSeconds(accessTokens.ExpiresIn);
            return expirationDate.AddMinutes(ExpirationDateCorrection);
        }

        private void SaveUserInfoToStorage(NdUserInfo userInfo)
        {
            using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                AddOrUpdateUserInfo(userInfo, ndSyncStorage);
                SaveCurrentlyLoggedInUser(userInfo, ndSyncStorage);

                ndSyncStorage.SaveChanges();
            }
        }

        /// <summary>
        /// Upsert keyed by user ID that overwrites name, email and organization on an existing row.
        /// Name is taken from DisplayName.
        /// </summary>
        private void AddOrUpdateUserInfo(NdUserInfo userInfo, INdSyncStorage ndSyncStorage)
        {
            var ndSyncUserInfo = ndSyncStorage.NdSyncUserInfos.Find(userInfo.Id);

            if (ndSyncUserInfo == null)
            {
                ndSyncUserInfo = new NdSyncUserInfo { Id = userInfo.Id };
                ndSyncStorage.NdSyncUserInfos.Add(ndSyncUserInfo);
            }

            ndSyncUserInfo.Name = userInfo.DisplayName;
            ndSyncUserInfo.Email = userInfo.Email;
            ndSyncUserInfo.Organization = userInfo.Organization;
        }

        /// <summary>
        /// Finds or adds the current-user row and sets its value. ResetCurrentUserInfo later nulls
        /// this same row.
        /// </summary>
        private void SaveCurrentlyLoggedInUser(NdUserInfo loggedInUserInfo, INdSyncStorage ndSyncStorage)
        {
            var currentUserIdEntry = ndSyncStorage.AuthenticatedUserInfo.Find(CurrentUserId);

            if (currentUserIdEntry == null)
            {
                currentUserIdEntry = new AuthenticatedUserInfo { Key = CurrentUserId };
                ndSyncStorage.AuthenticatedUserInfo.Add(currentUserIdEntry);
            }

            currentUserIdEntry.Value = loggedInUserInfo.Id;
        }

        private NdSyncUserInfo GetNdSyncUserInfoFromStorage()
        {
            using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                var currentlyLoggedInUserId = GetCurrentlyLoggedInUserId(ndSyncStorage);

                return string.IsNullOrWhiteSpace(currentlyLoggedInUserId) ? null : ndSyncStorage.NdSyncUserInfos.Find(currentlyLoggedInUserId);
            }
        }

        /// <summary>
        /// Reverse of the mapping in AddOrUpdateUserInfo.
        /// </summary>
        private NdUserInfo ToNdUserInfo(NdSyncUserInfo ndSyncUserInfo)
        {
            if (ndSyncUserInfo == null)
            {
                return null;
            }

            return new NdUserInfo
            {
                Id = ndSyncUserInfo.Id,
                DisplayName = ndSyncUserInfo.Name,
                Email = ndSyncUserInfo.Email,
                Organization = ndSyncUserInfo.Organization,
            };
        }

        private string GetCurrentlyLoggedInUserId(INdSyncStorage ndSyncStorage)
        {
            // Null when the row is missing or was cleared at logout.
            return ndSyncStorage.AuthenticatedUserInfo.Find(CurrentUserId)?.Value;
        }

        /// <summary>
        /// Upsert keyed by user ID; an existing replica has all three values replaced.
        /// </summary>
        private void AddOrUpdateNdSyncReplica(string userId, NdSyncReplicaInfo ndSyncReplicaInfo, INdSyncStorage ndSyncStorage)
        {
            var ndSyncReplica = ndSyncStorage.NdSyncReplicas.Find(userId);

            if (ndSyncReplica == null)
            {
                ndSyncReplica = new NdSyncReplica { UserId = userId };
                ndSyncStorage.NdSyncReplicas.Add(ndSyncReplica);
            }

            ndSyncReplica.ReplicaId = ndSyncReplicaInfo.ReplicaID;
            ndSyncReplica.DeviceName = ndSyncReplicaInfo.DeviceName;
            ndSyncReplica.VersionNumber = ndSyncReplicaInfo.VersionNumber;
        }

        /// <summary>
        /// Commits right away in the caller's context, so GetReplica's migration persists even
        /// though GetReplica does not save on its own.
        /// </summary>
        private void MigrateNdSyncReplicaToDatabase(NdSyncReplicaInfo ndSyncReplicaInfo, string userId, INdSyncStorage ndSyncStorage)
        {
            if (ndSyncReplicaInfo == null)
            {
                return;
            }

            AddOrUpdateNdSyncReplica(userId, ndSyncReplicaInfo, ndSyncStorage);

            ndSyncStorage.SaveChanges();
        }

        private NdSyncReplicaInfo GetNdSyncReplicaFromXmlFile(string userId)
        {
            try
            {
                var document = LoadInfo();
                // The null-conditional chain gives null when the file is absent or any element is
                // missing. The first ReplicaId element whose Id matches the user is used.
                var userReplica = document?.Element(Root)
                                          ?.Element(Replicas)
                                          ?.Elements(Replica)
                                          .FirstOrDefault(replica => replica.Attribute(Id)?.Value == userId);

                return userReplica.NullCheck(replica => new NdSyncReplicaInfo
                {
                    ReplicaID = DecryptData(replica.Value, replicaOptionalEntropy),
                    DeviceName = DecryptData(replica.Attribute(DeviceName)?.Value, replicaOptionalEntropy),
                    VersionNumber = DecryptData(replica.Attribute(Version)?.Value, replicaOptionalEntropy),
                });
            }
            catch (Exception e)
            {
                exceptionLogger.Log(e, true, false);
                return null;
            }
        }

        /// <summary>
        /// Decodes Base64, removes DPAPI protection in the current-user scope, then reads the bytes
        /// as UTF-16 text. Blank input gives an empty string, so a missing attribute becomes ""
        /// rather than null.
        /// </summary>
        private string DecryptData(string input, byte[] optionalEntropy)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return string.Empty;
            }

            var encryptedData = Convert.FromBase64String(input);
            var data = ProtectedData.Unprotect(encryptedData, optionalEntropy, DataProtectionScope.CurrentUser);
            return Encoding.Unicode.GetString(data);
        }
    }
}
