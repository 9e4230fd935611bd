/*
 * Maps the client ContainerType onto the REST StorageItemType, member by member with the same
 * names. Any value without a case throws ArgumentOutOfRangeException, including an integer cast to
 * the enum. A new ContainerType member therefore needs a matching case here, or converting it
 * fails at runtime.
 */
using System;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Enums.V2;

namespace ZentaNor.Client.Common.Contracts.Extensions
{
    public static class ContainerTypeExtensions
    {
        public static StorageItemType ToStorageItemType(this ContainerType containerType)
        {
            switch (containerType)
            {
                case ContainerType.NoAccess:
                    return StorageItemType.NoAccess;
                case ContainerType.Repository:
                    return StorageItemType.Repository;
                case ContainerType.Cabinet:
                    return StorageItemType.Cabinet;
                case ContainerType.Folder:
                    return StorageItemType.Folder;
                case ContainerType.Workspace:
                    return StorageItemType.Workspace;
                case ContainerType.Filter:
                    return StorageItemType.Filter;
                case ContainerType.SavedSearch:
                    return StorageItemType.SavedSearch;
                case ContainerType.CollaborationSpace:
                    return StorageItemType.CollaborationSpace;
                case ContainerType.Unavailable:
                    return StorageItemType.Unavailable;
                default:
                    // Passes the rejected value into the exception so that it shows up in the
                    // error message.
                    throw new ArgumentOutOfRangeException(nameof(containerType), containerType, null);
            }
        }
    }
}
