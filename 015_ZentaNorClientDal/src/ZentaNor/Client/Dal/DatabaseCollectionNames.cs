/*
 * Holds a fixed set of string constants, each spelled exactly like its own identifier, so callers
 * can name these keys through compile-time fields instead of repeating literals.
 */
namespace ZentaNor.Client.Dal {
	/// <summary>
	/// Has no access modifier, so it is internal, and holds only const fields; each value is fixed
	/// at compile time and copied into every place that reads it, so editing one changes that
	/// string everywhere after a rebuild.
	/// </summary>
	class DatabaseCollectionNames {
		internal const string AdvancedSearchSettings             = "AdvancedSearchSettings";
		internal const string AnalyticsInfo                      = "AnalyticsInfo";
		internal const string AuthenticationData                 = "AuthenticationData";
		internal const string CabinetsTreeState                  = "CabinetsTreeState";
		internal const string CheckedOutDocInfoes                = "CheckedOutDocInfoes";
		internal const string CustomProfileColumns               = "CustomProfileColumns";
		internal const string DeletedDocuments                   = "DeletedDocuments";
		internal const string UISettings                         = "UISettings";
		internal const string ExtensibilityInfoes                = "ExtensibilityInfoes";
		internal const string ExtensibilitySaveOperationResults  = "ExtensibilitySaveOperationResults";
		internal const string FailedSplunkLogs                   = "FailedSplunkLogs";
		internal const string LocalCachedDocuments               = "LocalCachedDocuments";
		internal const string OutlookItemsLocationsMetadata      = "OutlookItemsLocationsMetadata";
		/// <summary>
		/// The value matches its identifier letter for letter, so code that matches on this string
		/// must use it exactly as written.
		/// </summary>
		internal const string PredictionLocalCachingSyncronizations = "PredictionLocalCachingSyncronizations";
		internal const string SettingInfoes                      = "SettingInfoes";
		internal const string SplunkLogs                         = "SplunkLogs";
		internal const string TaskQueueInfoes                    = "TaskQueueInfoes";
		internal const string UserInfoes                         = "UserInfoes";
		internal const string RecentLocations                    = "RecentLocations";
		internal const string CommonRecentLocations				 = "CommonRecentLocations";
		internal const string SuggestedRecentLocations           = "SuggestedRecentLocations";
		/// <summary>
		/// Singular, unlike DocumentVersionStatuses below; the two are distinct strings and do not
		/// share a key.
		/// </summary>
		internal const string DocumentStatus					 = "DocumentStatus";
		internal const string DocumentVersionStatuses			 = "DocumentVersionStatuses";
		internal const string RecentProfileTemplates             = "RecentProfileTemplates";
		internal const string RecentProfileAttributes            = "RecentProfileAttributes";
		internal const string DocumentAttachmentEchoInfoes       = "DocumentAttachmentEchoInfoes";
		internal const string NdProfileAttributes                = "NdProfileAttributes";
		internal const string NdDocumentEchoInfoes               = "NdDocumentEchoInfoes";
		internal const string DocumentEchoInfoes                 = "DocumentEchoInfoes";
		internal const string ImportedWebSitesInfoes			 = "ImportedWebSitesInfoes";
		/// <summary>
		/// As with every entry here, the value equals the identifier, so nameof on the field yields
		/// the same string as the constant.
		/// </summary>
		internal const string FolderViewData = "FolderViewData";
		internal const string MipPolicyInfoes = "MipPolicyInfoes";
	}
}
