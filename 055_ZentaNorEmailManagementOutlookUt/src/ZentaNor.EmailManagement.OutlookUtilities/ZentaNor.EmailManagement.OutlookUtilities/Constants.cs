/*
 * Holds shared compile-time constants for Outlook and MAPI work: property tags and DASL schema
 * names, content-class markers, access flags, separator characters, user-facing message text and
 * log format strings. Every member is a public const, so its value is copied into each calling
 * assembly at build time, and changing one means rebuilding those callers too.
 */
using System;
using System.Linq;

namespace ZentaNor.EmailManagement.OutlookUtilities
{
	public class Constants
	{
		#region Fields

		public const string PrCommonViewsEntryid = "0x35E60102";
		public const string PrFinderEntryid = "0x35E70102";
		public const long PrintablePropertyFlag = 4;
		public const string PrintablePropertyCode = "[DispID=107]";
		public const string PartOfVaultedArchiveClass = "ENTERPRISEVAULT";

		public const string PidNameContentClassForSharingEmails = "Sharing";
		public const string PidNameContentClassForSMimeEmails = "rpmsg.message";

		/// <summary>
		/// This is the named-property DASL form: a property-set GUID in braces, then the property
		/// name, then a type tag.
		/// </summary>
		public const string PidNameContentClassProperty = "http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/content-class/0x0000001F";

		public const string UnsupportedInputParameterOutlookItem = "Unsupported input parameter: Outlook item type.";
		public const string EmailHeaderProperty = "http://schemas.microsoft.com/mapi/proptag/0x007D001E";
		public const string MessageIdHeaderName = "Message-ID:";
		public const int GettingMessageIdMaxAttemptForSyncApproach = 100;
		/// <summary>
		/// These two flags use distinct single bits, so they can be combined with bitwise OR: 0x200
		/// | 0x10 gives 0x210.
		/// </summary>
		public const int MapiNoCache = 0x00000200;
		public const int MapiBestAccess = 0x00000010;
		public const string PrInternetMessageIdWDasl = "http://schemas.microsoft.com/mapi/proptag/0x1035001F";
		public const string PrimarySmtpAddressProperty = "http://schemas.microsoft.com/mapi/proptag/0x39FE001E";
		public const string ExchangeIdentifier = "EX";
		public const string SenderEmailAddressCodeForRedemption = "0x5D01001F";

		/// <summary>
		/// This is a string rather than a char, unlike Colon and SemiColon below, so it suits
		/// string-based searches.
		/// </summary>
		public const string CommercialAt = "@";
		public const char Colon = ':';
		public const char SemiColon = ';';

		public const string HiddenFolderProperty = "http://schemas.microsoft.com/mapi/proptag/0x10F4000B";

		public const string MessageCouldNotGetMessageFromCacheIdByRedemption = "Couldn't get message id by Redemption from cached items";
		public const string MessageCouldNotGetMessageIdByRedemption = "Couldn't get message id by Redemption";

		#endregion

		#region Logging properties

		public const string TraceSourceName = "ZentaNor.EmailManagement.OutlookUtilities";
		/// <summary>
		/// This format needs two arguments; passing only one makes string.Format throw a
		/// FormatException.
		/// </summary>
		public const string LoggingBrokenMessageFormat = "[{0}]: Unable write to logs {1}";
		public const string ExceptionSourceFormat = "Exception source: {0}";
		public const string ExceptionMessageFormat = "Exception message: {0}";
		public const string ExceptionStacktraceFormat = "Exception stacktrace: {0}";
		public const string InnerExceptionFormat = "Inner exception:";
		public const int MaxExceptionLogLevel = 3;

		#endregion
	}
}
