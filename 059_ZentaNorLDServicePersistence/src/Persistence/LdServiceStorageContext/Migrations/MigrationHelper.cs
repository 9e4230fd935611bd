/*
 * Helpers for migrations that rewrite settings stored as JSON. They read the cabinet settings rows
 * and the GlobalFilters value through LdServiceStorageDbContext.ExecuteReader and parse the JSON
 * into string-keyed dictionaries. When a string is null JSON or fails to parse, a built-in default
 * is used instead. UpdateFilterSettings maps the old flex-store filter keys onto the newer
 * include/exclude keys. The two query templates take their values through quoted placeholders, and
 * SqlEscape prepares text for those quotes.
 */
namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Common.Enums;
    using Common.Models;
    using Newtonsoft.Json;
    using NLog;

    internal static class MigrationHelper
    {
        public const string CustomFilterProperty = "CustomFilter";
        public const string IsOfficialVersionOnlyProperty = "IsOfficialVersionOnly";
        public const string IsRemoveUnofficialVersionsProperty = "IsRemoveUnofficialVersions";

        /// <summary>
        /// {0} is the settings JSON and {1} the cabinet Id. Both sit inside single quotes, so any
        /// quote in the inserted text must be doubled by SqlEscape.
        /// </summary>
        public const string UpdateCabinetSettingsQuery = @"UPDATE [dbo].[Cabinets] SET [SettingsJson] = '{0}' WHERE [Id] = '{1}'";

        /// <summary>
        /// Deletes and then inserts the GlobalFilters row rather than updating it, so the same text
        /// works whether or not the row exists. {0} is the filter JSON and {1} the UpdatedUtc
        /// value.
        /// </summary>
        public const string UpdateGlobalFilterSettingsQuery = @"DELETE FROM [dbo].[ServiceSettings] WHERE [Key] = 'GlobalFilters';
              INSERT INTO [dbo].[ServiceSettings] ([Key] ,[Value] ,[UpdatedUtc])
                          VALUES ('GlobalFilters' , '{0}', '{1}');";

        public static readonly Logger Logger = LogManager.GetLogger("Migration");

        private const string MigrationLogger = "Migration";

        private const string UseGlobalFilterProperty = "UseGlobalFilter";
        private const string StorageLocationProperty = "StorageLocation";
        private const string LogsRetentionPolicyProperty = "LogsRetentionPolicy";
        private const string IsSynchronizationPausedProperty = "IsSynchronizationPaused";
        private const string SyncSessionsRetentionPolicyProperty = "SyncSessionsRetentionPolicy";

        private const string DoNotSyncFlexStoreProperty = "DoNotSyncFlexStore";
        private const string FlexStoreTypeProperty = "FlexStoreType";
        private const string CustomFlexStoresProperty = "CustomFlexStores";

        private const string FlexStoreLocationProperty = "FlexStoreLocation";
        private const string ExcludeFlexStoreTypeProperty = "ExcludeFlexStoreType";
        private const string ExcludeCustomFlexStoresProperty = "ExcludeCustomFlexStores";
        private const string IncludeFlexStoreTypeProperty = "IncludeFlexStoreType";
        private const string IncludeCustomFlexStoresProperty = "IncludeCustomFlexStores";

        /// <summary>
        /// Doubles every single quote, so O'Brien becomes O''Brien. Called on a null string,
        /// Replace throws NullReferenceException.
        /// </summary>
        public static string SqlEscape(this string value) => value.Replace("'", "''");

        /// <summary>
        /// A filter that fell back to the default is returned unchanged. Any parsed filter is
        /// reshaped. For example, {"DoNotSyncFlexStore":true,"FlexStoreType":X} becomes
        /// FlexStoreLocation=Nowhere, ExcludeFlexStoreType=X, ExcludeCustomFlexStores=null,
        /// IncludeFlexStoreType=None and IncludeCustomFlexStores=null, and the three old keys are
        /// removed.
        /// </summary>
        public static Dictionary<string, object> UpdateFilterSettings(string jsonSettings)
        {
            var modelDictionary = DeserializeFilterSettings(jsonSettings , out var isDefaultFilter);

            if(!isDefaultFilter)
            {
                // The cast unboxes the value Json.NET produced. A JSON true gives a bool, but a
                // quoted "true" would make the cast throw InvalidCastException. A missing key
                // selects Dropbox.
                modelDictionary[FlexStoreLocationProperty] =
                    modelDictionary.ContainsKey(DoNotSyncFlexStoreProperty) && (bool)modelDictionary[DoNotSyncFlexStoreProperty]
                        ? FlexStoreLocationOptions.Nowhere
                        : FlexStoreLocationOptions.Dropbox;

                // The old value is copied exactly as Json.NET parsed it, for instance a long for a
                // number or a string for text, and it is not converted to FlexStoreOptions.
                modelDictionary[ExcludeFlexStoreTypeProperty] = modelDictionary.ContainsKey(FlexStoreTypeProperty)
                    ? modelDictionary[FlexStoreTypeProperty]
                    : FlexStoreOptions.None;

                modelDictionary[ExcludeCustomFlexStoresProperty] = modelDictionary.ContainsKey(CustomFlexStoresProperty)
                    ? modelDictionary[CustomFlexStoresProperty]
                    : null;

                modelDictionary[IncludeFlexStoreTypeProperty] = FlexStoreOptions.None;
                modelDictionary[IncludeCustomFlexStoresProperty] = null;

                // Removal has to come after the copies above, because those copies read these
                // keys.
                modelDictionary.Remove(FlexStoreTypeProperty);
                modelDictionary.Remove(CustomFlexStoresProperty);
                modelDictionary.Remove(DoNotSyncFlexStoreProperty);
            }

            return modelDictionary;
        }

        /// <summary>
        /// Parsing the JSON literal null falls back to the defaults picked by newSettings. A parse
        /// failure is logged with the raw text and then falls back the same way.
        /// </summary>
        public static Dictionary<string, object> DeserializeCabinetSettings(string jsonString, bool newSettings)
        {
            try
            {
                return JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonString)
                    ?? (newSettings ? NewCabinetSettings : OldCabinetSettings);
            }
            catch(Exception exception)
            {
                Logger.Warn(exception, $"Cannot deserialize cabinet settings. Cabinet settings: '{jsonString}'. Default settings will be applied.");

                return newSettings ? NewCabinetSettings : OldCabinetSettings;
            }
        }

        public static string GetGlobalFilter()
        {
            // FirstOrDefault gives null when the query yields nothing, and that is a different
            // value from the empty string mapped from a reader without rows.
            return LdServiceStorageDbContext.ExecuteReader("SELECT [Value] FROM [dbo].[ServiceSettings] WHERE [Key]='GlobalFilters';")
                .Select(reader => reader.HasRows ? reader.GetString(0) : string.Empty)
                .FirstOrDefault();
        }

        /// <summary>
        /// The Select projection is deferred, so the CabinetEntry objects are built only when the
        /// caller enumerates the result.
        /// </summary>
        public static IEnumerable<CabinetEntry> GetCabinetsToUpdate() =>
          LdServiceStorageDbContext.ExecuteReader("SELECT [Id], [SettingsJson] FROM [dbo].[Cabinets]")
                .Select(reader => new CabinetEntry { Id = reader.GetString(0), Settings = reader.GetString(1) });

        /// <summary>
        /// isDefault is true only when the JSON is the null literal or cannot be parsed. In both
        /// cases the returned dictionary is a fresh default filter.
        /// </summary>
        public static Dictionary<string, object> DeserializeFilterSettings(string jsonString, out bool isDefault)
        {
            try
            {
                var filter = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonString);
                isDefault = filter == null;
                return filter ?? GetDefaultFilter();
            }
            catch(Exception exception)
            {
                Logger.Warn(exception, $"Cannot deserialize global filter settings. Global filter settings: '{jsonString}'. Default settings will be applied.");
                isDefault = true;
                return GetDefaultFilter();
            }
        }

        /// <summary>
        /// Each read builds a new dictionary, so a caller can change the returned defaults without
        /// affecting later calls.
        /// </summary>
        private static Dictionary<string, object> NewCabinetSettings => new Dictionary<string, object>
                                                                         {
                                                                             {StorageLocationProperty, null},
                                                                             {UseGlobalFilterProperty, false},
                                                                             {LogsRetentionPolicyProperty, null},
                                                                             {IsSynchronizationPausedProperty, false},
                                                                             {CustomFilterProperty, FilterModel.Default},
                                                                             {SyncSessionsRetentionPolicyProperty, null},
                                                                         };

        /// <summary>
        /// This default follows the older settings layout, which has IsOfficialVersionOnly and
        /// IsRemoveUnofficialVersions instead of UseGlobalFilter and CustomFilter.
        /// </summary>
        private static Dictionary<string, object> OldCabinetSettings => new Dictionary<string, object>
                                                                         {
                                                                             {StorageLocationProperty, null},
                                                                             {LogsRetentionPolicyProperty, null},
                                                                             {IsOfficialVersionOnlyProperty, true},
                                                                             {IsSynchronizationPausedProperty, false},
                                                                             {IsRemoveUnofficialVersionsProperty, false},
                                                                             {SyncSessionsRetentionPolicyProperty, null},
                                                                         };

        /// <summary>
        /// Round-trips FilterModel.Default through JSON, so the default has the same dictionary
        /// form as a parsed filter, with nested values held as Json.NET objects.
        /// </summary>
        private static Dictionary<string, object> GetDefaultFilter() =>
            JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(FilterModel.Default));

        /// <summary>
        /// Holds one row of dbo.Cabinets: its Id and its raw, unparsed SettingsJson text.
        /// </summary>
        public class CabinetEntry
        {
            public string Id { get; set; }
            public string Settings { get; set; }
        }
    }
}
