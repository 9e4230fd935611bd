using Microsoft.Office.Interop.Outlook;

namespace ZentaNor.Client.OutlookAddIn.Extension
{
    /// <summary>
    /// Reads MAPI properties by proptag URL. In each tag the last four hex digits give the MAPI
    /// property type (001E is an 8-bit string, 0102 is binary, 0003 is a 32-bit integer), so a
    /// tag's suffix must match what its getter returns. GetProperty throws, rather than returning
    /// null, when an item lacks the property, so callers must expect that.
    /// </summary>
    public static class PropertyAccessorExtensions
    {
        #region Private properties

        private const string MAPI_PROPERTYTAG_SCHEMA =
            "http://schemas.microsoft.com/mapi/proptag";

        private const string PR_SENT_REPRESENTING_SMTP_ADDRESS_A_TAG =
            "0x5D02001E";

        private const string PR_SENT_REPRESENTING_NAME_TAG =
            "0x0042001E";

        private const string PR_RCVD_REPRESENTING_ADDRTYPE_TAG =
            "0x0077001E";

        private const string PR_RCVD_REPRESENTING_EMAIL_ADDRESS_TAG =
            "0x0078001E";

        private const string PR_RCVD_REPRESENTING_NAME_TAG =
            "0x0044001E";

        private const string PR_RCVD_REPRESENTING_ENTRYID_TAG =
            "0x00430102";

        private const string PR_TRANSPORT_MESSAGE_HEADERS_TAG =
            "0x007D001E";

        private const string PR_ACCESS_TAG =
            "0x0FF40003";
        #endregion

        /// <summary>
        /// sender's SMTP address retrieved from mail message
        /// </summary>
        public static string GetSenderRepresentingSmtpAddress(this PropertyAccessor accessor)
        {
            // Uses the string8 variant of the tag, so the value comes back as a string. A tag with
            // a different type suffix would return a different type.
            return accessor.GetProperty(MAPI_PROPERTYTAG_SCHEMA + "/" + PR_SENT_REPRESENTING_SMTP_ADDRESS_A_TAG);
        }

        /// <summary>
        /// sender's name retrieved from mail message
        /// </summary>
        public static string GetSenderRepresentingName(this PropertyAccessor accessor)
        {
            return accessor.GetProperty(MAPI_PROPERTYTAG_SCHEMA + "/" + PR_SENT_REPRESENTING_NAME_TAG);
        }

        /// <summary>
        /// The type of the account under which a message was sent.
        /// </summary>
        public static string GetReceivedRepresentingAddressType(this PropertyAccessor accessor)
        {
            return accessor.GetProperty(MAPI_PROPERTYTAG_SCHEMA + "/" + PR_RCVD_REPRESENTING_ADDRTYPE_TAG);
        }

        /// <summary>
        /// The address from which a mail message was delegated. This property
        ///applies only to messages for which the PidTagReceivedByEntryID property also has a nonempty
        ///value, and that value is different from the PidTagReceivedRepresentingEntryID value.
        /// </summary>
        public static string GetReceivedRepresentingAddress(this PropertyAccessor accessor)
        {
            return accessor.GetProperty(MAPI_PROPERTYTAG_SCHEMA + "/" + PR_RCVD_REPRESENTING_EMAIL_ADDRESS_TAG);
        }

        /// <summary>
        /// The display name for the account from which a mail message was delegated.
        /// This property applies only to messages for which the PidTagReceivedRepresentingEntryID 
        /// property also has a nonempty value, and that value is different from 
        /// the PidTagReceivedRepresentingEntryID value.
        /// </summary>
        public static string GetReceivedRepresentingName(this PropertyAccessor accessor)
        {
            return accessor.GetProperty(MAPI_PROPERTYTAG_SCHEMA + "/" + PR_RCVD_REPRESENTING_NAME_TAG);
        }


        /// <summary>
        /// The PidTagReceivedRepresentingEntryID property identifies the account from which a mail message was delegated.
        /// This property is not available until the Store has been opened.
        /// </summary>
        public static string GetReceivedRepresentingEntryId(this PropertyAccessor accessor)
        {
            // This property is binary, so GetProperty yields a byte array rather than a string.
            var mapi = accessor.GetProperty(MAPI_PROPERTYTAG_SCHEMA + "/" + PR_RCVD_REPRESENTING_ENTRYID_TAG);

            // BinaryToString turns the bytes into a hex string, which is the form callers compare
            // and store.
            return accessor.BinaryToString(mapi);
        }

        /// <summary>
        /// Contains the internal header of a message that has come in via SMTP, also known as the message envelope.
        /// </summary>
        public static string GetHeaderString(this PropertyAccessor accessor)
        {
            return accessor.GetProperty(MAPI_PROPERTYTAG_SCHEMA + "/" + PR_TRANSPORT_MESSAGE_HEADERS_TAG);
        }

        /// <summary>
        /// Value indicating the permissions that the current user has to the folder.
        /// </summary>
        public static int? GetAccess(this PropertyAccessor accessor)
        {
            // PR_ACCESS is a 32-bit integer. The nullable return lets callers keep "unknown" apart
            // from a zero access mask.
            return accessor.GetProperty(MAPI_PROPERTYTAG_SCHEMA + "/" + PR_ACCESS_TAG);
        }
    }
}
