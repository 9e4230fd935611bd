/*
 * Holds the string ids of the add-in's ribbon controls and groups as compile-time constants, so
 * code that refers to a control shares one spelling. Many ids come in pairs: a plain one and one
 * whose value starts with MailReader. Because these are const, their values are copied into each
 * compiled caller, so changing a value means rebuilding every assembly that uses it.
 */
namespace ZentaNor.Client.OutlookAddIn
{
	public static class RibbonControlsIds
	{
		/// <summary>
		/// The string value, not the constant's name, is the id, so each value must be kept exactly
		/// as it is written.
		/// </summary>
		public const string BUTTON_SAVE_ATTACHMENT_TO_ND = "ButtonSaveAttachmentToND";

		public const string BUTTON_SAVE_TO_ND = "ButtonSaveToNd";

		public const string BUTTON_SAVE_TO_ND_EXTENDED_FEATURE = "ButtonSaveToNdExtendedFeature";

		public const string BUTTON_SAVE_TO_ND_EXTENDED_FEATURE_MENU_ITEM = "ButtonSaveToNdExtendedFeatureMenuItem";

		public const string BUTTON_SAVE_TO_ND_SIMPLIFIED = "ButtonSaveToNdSimplified";

		public const string MAIL_READER_BUTTON_SAVE_TO_ND = "MailReaderButtonSaveToNd";

		public const string MAIL_READER_BUTTON_SAVE_TO_ND_EXTENDED_FEATURE = "MailReaderButtonSaveToNdExtendedFeature";

		public const string MAIL_READER_BUTTON_SAVE_TO_ND_EXTENDED_FEATURE_MENU_ITEM = "MailReaderButtonSaveToNdExtendedFeatureMenuItem";

		public const string MAIL_READER_BUTTON_SAVE_TO_ND_SIMPLIFIED = "MailReaderButtonSaveToNdSimplified";

		public const string BUTTON_ATTACH_FILE_FROM_ND = "ButtonAttachFileFromNd";

		public const string MENU_ATTACH_FILE_FROM_ND = "MenuAttachFileFromNd";

		public const string BUTTON_CANCEL_ATTACH_FILE_FROM_ND = "ButtonCancelAttachFileFromNd";

		public const string PRIVATE_ACCESS_CHECKBOX = "PrivateAccessCheckbox";

		public const string MAIL_READER_PRIVATE_ACCESS_CHECKBOX = "MailReaderPrivateAccessCheckbox";

		public const string BUTTON_EDIT_ATTACHMENTS = "EditAttachmentsObbeTor";

		public const string BUTTON_ZIP_ATTACHMENTS = "ZipAttachmentsObbeTor";

		/// <summary>
		/// Constants ending in GROUP hold group ids, and their values begin with grp.
		/// </summary>
		public const string SAVE_TO_ND_GROUP = "grpObbeTor";

		public const string ND_ATTACHMENT_OPERATION_GROUP = "grpObbeTorAttachmentOperations";

		public const string BUTTON_SELECT_WORKSPACE = "ButtonSelectWorkspace";

		public const string MENU_BUTTON_SELECT_WORKSPACE = "MenuButtonSelectWorkspace";

		public const string SPLIT_BUTTON_SUGGESTIVE_LOCATION = "SplitButtonSuggestiveLocations";

		public const string BUTTON_RECENT_SUGGESTIVE_LOCATION = "ButtonRecentSuggestiveLocation";

		/// <summary>
		/// Template for numbered buttons: string.Format with index 3 yields
		/// ButtonSuggestiveLocation3.
		/// </summary>
		public const string BUTTON_SUGGESTIVE_LOCATION_FORMAT = "ButtonSuggestiveLocation{0}";

		public const string FILE_NAME_EDITBOX = "FileNameEditBox";

		public const string MAIL_READER_BUTTON_SELECT_WORKSPACE = "MailReaderButtonSelectWorkspace";

		public const string MAIL_READER_MENU_BUTTON_SELECT_WORKSPACE = "MailReaderMenuButtonSelectWorkspace";

		public const string MAIL_READER_SPLIT_BUTTON_SUGGESTIVE_LOCATION = "MailReaderSplitButtonSuggestiveLocations";

		public const string MAIL_READER_BUTTON_RECENT_SUGGESTIVE_LOCATION = "MailReaderButtonRecentSuggestiveLocation";

		/// <summary>
		/// The reader-side template: index 0 gives MailReaderButtonSuggestiveLocation0.
		/// </summary>
		public const string MAIL_READER_BUTTON_SUGGESTIVE_LOCATION_FORMAT = "MailReaderButtonSuggestiveLocation{0}";

		public const string MAIL_READER_FILE_NAME_EDITBOX = "MailReaderFileNameEditBox";

		public const string FILE_NAME_AND_ACCESS_TOGLE_BUTTON_BOX = "FileNameAndAccessToggleButtonBox";

		/// <summary>
		/// Three loading-label ids, told apart by prefix: plain, MailReader and MailCompose.
		/// </summary>
		public const string LOADING_LABEL = "LoadingLabel";

		public const string MAIL_READER_LOADING_LABEL = "MailReaderLoadingLabel";

		public const string MAIL_COMPOSE_LOADING_LABEL = "MailComposeLoadingLabel";

		public const string MAIL_COMPOSE_SEND_AND_FILE_GROUP = "grpObbeTorSendAndFile";

		public const string MAIL_COMPOSE_SEND_AND_FILE_BUTTON = "ButtonSendAndFile";

		public const string MAIL_COMPOSE_SEND_ONLY_BUTTON = "ButtonSendOnly";

		public const string MENU_BUTTON_CANCEL_ATTACH_FILE_FROM_DN = "ManuButtonCancelAttachFileFromNd";

		/// <summary>
		/// With index 0 this template yields AttachRecentDocument0, giving one id per number.
		/// </summary>
		public const string BUTTON_RECENT_DOCUMENT_FORMAT = "AttachRecentDocument{0}";

		/// <summary>
		/// A plain id with no placeholder, unlike the format template above.
		/// </summary>
		public const string MENU_ATTACH_RECENT_FILE_FORM_ND = "MenuAttachRecentFileFromNd";
	}
}
