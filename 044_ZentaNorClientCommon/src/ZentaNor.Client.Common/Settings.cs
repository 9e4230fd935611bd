/*
 * Two plain models. SettingInfo is an id and value pair with constants naming known setting keys.
 * LookupItem is one lookup entry, which ProfileAttribute validation and HasHold read.
 */
using System;

namespace ZentaNor.Client.Common.Models
{
    public class SettingInfo
    {
        public const string ACCESS_TOKEN = "AccessToken";
        public const string REFRESH_TOKEN = "RefreshToken";
        public const string CURRENT_USER = "CurrentUser";
        public const string AUTO_UPDATE = "AutoUpdateEnabled";
        public const string EXPIRATION_DATE = "ExpirationDate";
        public const string STAMP_LOCATION = "StampLocation";

        public string Id { get; set; }

        public string Value { get; set; }
    }

    public class LookupItem
    {
        public string Key { get; set; }

        public string Parent { get; set; }

        public string ParentDescription { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Indicates the Hold flag of the WorkSpace attribute.
        /// </summary>
        public bool? Hold { get; set; }

        /// <summary>
        /// Lookup validation rejects an item whose Closed date is today or earlier.
        /// </summary>
        public DateTime? Closed { get; set; }

        public string Defaulting { get; set; }

        /// <summary>
        /// Returns Key, so string conversion shows the key rather than the description.
        /// </summary>
        public override string ToString()
        {
            return Key;
        }
    }
}
