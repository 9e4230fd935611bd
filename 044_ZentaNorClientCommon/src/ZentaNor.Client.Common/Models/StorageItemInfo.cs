/*
 * Describes a storage item with its id, version, checkout state and short profile attributes,
 * extending FileNameInfo. TranslateItemTypeFromExtension maps an extension to a cabinet, folder,
 * saved search, workspace, filter or file. ToString builds a one-line summary.
 */
using System;
using System.Runtime.Serialization;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Infrastructure.Tracing;
using System.Collections.Generic;
using ZentaNor.Client.Common.Interfaces;
using IO = System.IO;
using static ZentaNor.Client.Common.Contracts.StringExtensions;

namespace ZentaNor.Client.Common.Models
{
    [DataContract]
    public class StorageItemInfo : FileNameInfo
    {
        /// <summary>
        /// Extensions for non-file item types. They carry no leading dot and are compared against
        /// the lower-cased input.
        /// </summary>
        private const string ND_FOLDER_EXTENSION = "ndfld";

        private const string ND_CABINET_EXTENSION = "ndcab";

        private const string ND_FILTER_EXTENSION = "ndflt";

        private const string ND_WORKSPACE_EXTENSION = "ndws";

        private const string ND_SAVED_SEARCH_EXTENSION = "ndsq";

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Identifier { get; set; }

        [DataMember]
        public DateTime? LastModified { get; set; }

        [DataMember]
        public StorageItemType ItemType { get; set; }

        [DataMember]
        public string Url { get; set; }

        [DataMember]
        public int Version { get; set; }

        [DataMember]
        public int VersionsCount { get; set; }

        [DataMember]
        public string CreatedBy { get; set; }

        [DataMember]
        public bool IsCheckedOut { get; set; }

        [DataMember]
        public string CheckedOutBy { get; set; }

        [DataMember]
        public bool SelfCheckedout { get; set; }

        [DataMember]
        public List<ProfileAttributeShort> ProfileAttributesShort { get; set; }

        /// <summary>
        /// Lower-cases the extension and matches it against the five constants; anything unmatched
        /// falls to File. Example: "NDWS" becomes "ndws" and maps to Workspace. ".ndws", with its
        /// dot, matches no constant and maps to File.
        /// </summary>
        public static StorageItemType TranslateItemTypeFromExtension(string extension)
        {
            switch (extension.NullCheck(e => e.ToLower(), null))
            {
                case ND_CABINET_EXTENSION:
                    return StorageItemType.Cabinet;
                case ND_FOLDER_EXTENSION:
                    return StorageItemType.Folder;
                case ND_SAVED_SEARCH_EXTENSION:
                    return StorageItemType.SavedSearch;
                case ND_WORKSPACE_EXTENSION:
                    return StorageItemType.Workspace;
                case ND_FILTER_EXTENSION:
                    return StorageItemType.Filter;
                default:
                    return StorageItemType.File;
            }
        }

        /// <summary>
        /// Reference-typed and nullable members go through ToStringOrNull. Value-typed members such
        /// as Version, ItemType and the checkout flags are interpolated directly.
        /// </summary>
        public override string ToString()
        {
            return $"Name:'{Name.ToStringOrNull()}' Ext:{Extension.ToStringOrNull()} Ver:{Version} Id:{Identifier.ToStringOrNull()}[{Id.ToStringOrNull()}] " +
                   $"ItemType:{ItemType} LastMod:{LastModified.ToStringOrNull()} CreatedBy:{CreatedBy.ToStringOrNull()} IsCheckedOut:{IsCheckedOut} SelfCheckedout:{SelfCheckedout}";
        }
    }
}
