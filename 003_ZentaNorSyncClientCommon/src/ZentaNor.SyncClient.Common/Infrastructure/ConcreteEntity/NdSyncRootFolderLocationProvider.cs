/*
 * Supplies the sync root folder name and its path, an ndSync folder directly under the user
 * profile folder. Both values are computed once in the constructor and cannot change afterwards,
 * since the properties are get-only.
 */
using System;
using System.IO;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class NdSyncRootFolderLocationProvider : INdSyncRootFolderLocationProvider
    {
        private const string NdSyncRootFolderName = "ndSync";

        public NdSyncRootFolderLocationProvider()
        {
            RootFolderName = NdSyncRootFolderName;
            var userProfilePath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            NdSyncRootFolderPath = Path.Combine(userProfilePath, NdSyncRootFolderName);
        }

        public string NdSyncRootFolderPath { get; }

        public string RootFolderName { get; }
    }
}
