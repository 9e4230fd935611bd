/*
 * Turns an Outlook item (a mail, report, sharing, meeting or appointment item, or a Redemption RDO
 * mail) into display strings for its sender and recipients, each in a "Name (address)" form and an
 * address-only form. The constructor type-tests the item and fills the public properties through a
 * branch per kind. Recipient collections are first reduced to a case-insensitive name-to-SMTP
 * dictionary. The display strings Outlook gives for To, CC and BCC are then matched against that
 * dictionary by name. Every COM object obtained on the way is gathered into one list and released
 * in the constructor's finally block, after all strings are built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Office.Interop.Outlook;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Infrastructure.Tracing;
using ZentaNor.Client.OutlookAddIn.Extension;
using ZentaNor.Client.OutlookAddIn.Helpers;
using ZentaNor.Client.OutlookAddIn.Interfaces;
using ZentaNor.IoC;
using Redemption;

namespace ZentaNor.Client.OutlookAddIn
{
    /// <summary>
    /// All values are computed once, in the constructor; properties the matching branch does not
    /// set stay null.
    /// </summary>
    public class OutlookMessageRecipientsInfo
    {
        private const string MailNameAddressFormat = "{0} ({1})";

        /// <summary>
        /// Outlook joins display names in To, CC and BCC with this character, and the output
        /// strings use it followed by Space.
        /// </summary>
        private const char AddressDelimiter = ';';
        private const string Space = " ";

        /// <summary>
        /// MAPI property read through a PropertyAccessor, and also used as a field name on RDO
        /// recipients.
        /// </summary>
        private const string PrSmtpAddress = "http://schemas.microsoft.com/mapi/proptag/0x39FE001E";
        private const string PrSentRepresentingEntryId = "http://schemas.microsoft.com/mapi/proptag/0x00410102";

        /// <summary>
        /// Address type of Exchange directory entries, whose address is not an SMTP address and
        /// must be resolved through an AddressEntry.
        /// </summary>
        private const string SenderEmailTypeEx = "EX";

        private readonly IMarshalWrapper marshalWrapper;

        private readonly IOutlookDataHelper outlookDataHelper;
        private readonly IEmailAddressValidationHelper emailAddressValidationHelper;

        public OutlookMessageRecipientsInfo(object item, IMarshalWrapper marshalWrapper, IOutlookDataHelper outlookDataHelper, IEmailAddressValidationHelper emailAddressValidationHelper)
        {
            this.marshalWrapper = marshalWrapper;
            this.outlookDataHelper = outlookDataHelper;
            this.emailAddressValidationHelper = emailAddressValidationHelper;
            // Collects recipients, property accessors, the session and address entries so the
            // finally block can release them together after every string that reads them has been
            // built.
            List<object> disposeObjects = new List<object>();

            try
            {
                // The checks are independent ifs rather than else-ifs, so an object matching more
                // than one type would have later branches overwrite earlier values.
                if (item is ReportItem reportItem)
                {
                    FillAddressesFromReportItem(reportItem, disposeObjects);
                }

                if (item is SharingItem sharingItem)
                {
                    FillAddressesFromSharingItem(sharingItem, disposeObjects);
                }

                // Exceptions in this and the following branches are not caught here; they
                // propagate to the caller after the finally block releases what was collected.
                if (item is MailItem mail)
                {
                    var mailRecipients = ObtainRecipientsInfos(mail.Recipients, disposeObjects);

                    // mail.Sender is fetched just for this call, so true lets GetSmtpAddress
                    // release that AddressEntry itself.
                    var mSenderSmtpAddress = GetSmtpAddress(mail.SenderEmailType, mail.SenderEmailAddress, mail.Sender, true);

                    // Each pair uses the same recipient dictionary; only the emailOnly flag
                    // changes between the display and the address-only string.
                    To = BuildRecipientsString(mailRecipients, mail.To);
                    ToEmailOnly = BuildRecipientsString(mailRecipients, mail.To, emailOnly: true);
                    CC = BuildRecipientsString(mailRecipients, mail.CC);
                    CCEmailOnly = BuildRecipientsString(mailRecipients, mail.CC, emailOnly: true);
                    BCC = BuildRecipientsString(mailRecipients, mail.BCC);
                    BCCEmailOnly = BuildRecipientsString(mailRecipients, mail.BCC, emailOnly: true);
                    From = FormatFromProperty(mSenderSmtpAddress, mail.SenderName);
                    FromEmailOnly = mSenderSmtpAddress;
                    WasSent = mail.Sent;
                }

                if (item is RDOMail rdoMail)
                {
                    var rdoMailRecipients = ObtainRecipientsInfos(rdoMail.Recipients, disposeObjects);

                    // Redemption exposes the sender's SMTP address directly, so no Exchange
                    // resolution is needed; a missing sender gives null.
                    var mSenderSmtpAddress = rdoMail.Sender?.SMTPAddress;

                    To = BuildRecipientsString(rdoMailRecipients, rdoMail.To);
                    ToEmailOnly = BuildRecipientsString(rdoMailRecipients, rdoMail.To, emailOnly: true);
                    CC = BuildRecipientsString(rdoMailRecipients, rdoMail.CC);
                    CCEmailOnly = BuildRecipientsString(rdoMailRecipients, rdoMail.CC, emailOnly: true);
                    BCC = BuildRecipientsString(rdoMailRecipients, rdoMail.BCC);
                    BCCEmailOnly = BuildRecipientsString(rdoMailRecipients, rdoMail.BCC, emailOnly: true);
                    From = FormatFromProperty(mSenderSmtpAddress, rdoMail.SenderName);
                    FromEmailOnly = mSenderSmtpAddress;
                    WasSent = rdoMail.Sent;
                }

                // Meeting and appointment items have no To/CC/BCC split here; every recipient goes
                // into To, in dictionary order.
                if (item is MeetingItem meetingItem)
                {
                    var recipientsData = ObtainRecipientsInfos(meetingItem.Recipients, disposeObjects);

                    // The organizer is resolved twice, once per form, and each call fetches and
                    // releases its own AddressEntry.
                    From = GetMeetingFrom(meetingItem);
                    FromEmailOnly = GetMeetingFrom(meetingItem, emailOnly: true);
                    To = GetRecipientsString(recipientsData);
                    ToEmailOnly = GetRecipientsString(recipientsData, emailOnly: true);
                    WasSent = meetingItem.Sent;
                }

                // WasSent stays null for appointments because no Sent value is read.
                if (item is AppointmentItem appointmentItem)
                {
                    var recipientsData = ObtainRecipientsInfos(appointmentItem.Recipients, disposeObjects);

                    From = GetAppointmentFrom(appointmentItem);
                    FromEmailOnly = GetAppointmentFrom(appointmentItem, emailOnly: true);
                    To = GetRecipientsString(recipientsData);
                    ToEmailOnly = GetRecipientsString(recipientsData, emailOnly: true);
                }
            }
            finally
            {
                // Runs even when a branch throws, so the collected COM objects are released on
                // every path.
                marshalWrapper.ReleaseComObjects(disposeObjects, false);
            }
        }

        /// <summary>
        /// Null when the item kind exposes no Sent value here, such as report and appointment
        /// items.
        /// </summary>
        public bool? WasSent { get; set; }
        public string From { get; set; }
        public string FromEmailOnly { get; set; }

        public string To { get; set; }
        public string ToEmailOnly { get; set; }

        public string CC { get; set; }
        public string CCEmailOnly { get; set; }

        public string BCC { get; set; }
        public string BCCEmailOnly { get; set; }

        /// <summary>
        /// Fills sender and recipients from the sent-representing properties; any exception is
        /// logged and the properties set before it keep their values.
        /// </summary>
        private void FillAddressesFromSharingItem(SharingItem sharingItem, List<object> objectToDispose)
        {
            try
            {
                PropertyAccessor propertyAccessor = sharingItem.PropertyAccessor;
                objectToDispose.Add(propertyAccessor);

                // The sender comes from the sent-representing properties, so a delegate's mail
                // shows the represented party.
                string senderRepresentingAddress = propertyAccessor.GetSenderRepresentingSmtpAddress();
                string senderRepresentingName = propertyAccessor.GetSenderRepresentingName();

                var recipientsData = ObtainRecipientsInfos(sharingItem.Recipients, objectToDispose);

                To = BuildRecipientsString(recipientsData, sharingItem.To);
                ToEmailOnly = BuildRecipientsString(recipientsData, sharingItem.To, emailOnly: true);
                CC = BuildRecipientsString(recipientsData, sharingItem.CC);
                CCEmailOnly = BuildRecipientsString(recipientsData, sharingItem.CC, emailOnly: true);
                BCC = BuildRecipientsString(recipientsData, sharingItem.BCC);
                BCCEmailOnly = BuildRecipientsString(recipientsData, sharingItem.BCC, emailOnly: true);
                From = FormatFromProperty(senderRepresentingAddress, senderRepresentingName);
                FromEmailOnly = senderRepresentingAddress;
                WasSent = sharingItem.Sent;
            }
            catch (System.Exception e)
            {
                TracingHelper.WriteIfEnabled("Can't resolve outlook property '{0}' with error: {1}", PrSentRepresentingEntryId, e.Message);
            }
        }

        /// <summary>
        /// Delivery and read reports describe one message: From is the represented sender and To is
        /// the single represented receiver, with no CC or BCC.
        /// </summary>
        private void FillAddressesFromReportItem(ReportItem reportItem, List<object> objectToDispose)
        {
            try
            {
                PropertyAccessor propertyAccessor = reportItem.PropertyAccessor;
                objectToDispose.Add(propertyAccessor);

                string senderRepresentingAddress = propertyAccessor.GetSenderRepresentingSmtpAddress();
                string senderRepresentingName = propertyAccessor.GetSenderRepresentingName();
                string receivedRepresentingName = propertyAccessor.GetReceivedRepresentingName();
                // Address type decides how the received address is resolved below; only an
                // Exchange type needs a directory lookup.
                string receivedRepresentingAddressType = propertyAccessor.GetReceivedRepresentingAddressType();
                string receivedRepresentingAddress = propertyAccessor.GetReceivedRepresentingAddress();
                string receivedRepresentingEntryId = propertyAccessor.GetReceivedRepresentingEntryId();

                NameSpace nameSpace = null;
                AddressEntry addressEntry = null;

                // Only for Exchange addresses is the entry ID resolved to an AddressEntry;
                // otherwise addressEntry stays null and the raw address is used.
                if (string.Equals(receivedRepresentingAddressType, SenderEmailTypeEx))
                {
                    nameSpace = outlookDataHelper.GetOutlookApplicationSession();
                    objectToDispose.Add(nameSpace);

                    addressEntry = nameSpace.GetAddressEntryFromID(receivedRepresentingEntryId);
                    // Added to the shared release list, which is why GetSmtpAddress is called with
                    // false below.
                    objectToDispose.Add(addressEntry);
                }

                // For a non-Exchange type this simply returns receivedRepresentingAddress
                // unchanged.
                string receivedSmtpAddress = GetSmtpAddress(receivedRepresentingAddressType, receivedRepresentingAddress, addressEntry, false);

                From = FormatFromProperty(senderRepresentingAddress, senderRepresentingName);
                FromEmailOnly = senderRepresentingAddress;
                To = FormatFromProperty(receivedSmtpAddress, receivedRepresentingName);
                ToEmailOnly = receivedSmtpAddress;
            }
            catch (System.Exception e)
            {
                TracingHelper.WriteIfEnabled("Can't resolve outlook property '{0}' with error: {1}", PrSentRepresentingEntryId, e.Message);
            }
        }

        /// <summary>
        /// Builds a name-to-SMTP map for the Outlook recipients, keyed by the trimmed display name
        /// and compared case-insensitively. For duplicate names the first recipient's address wins.
        /// </summary>
        private Dictionary<string, string> ObtainRecipientsInfos(Recipients recipients, List<object> objectToDispose)
        {
            // ToList materializes the Recipient and PropertyAccessor objects up front, so the same
            // instances are both read below and added to the release list.
            var recipientsData =
                (from recipient in recipients.OfType<Recipient>()
                let recipientPropertyAccessor = recipient.PropertyAccessor
                select new
                {
                    Recipient = recipient,
                    PropertyAccessor = recipientPropertyAccessor
                }).ToList();

            // This projection is lazy; it runs when GroupBy and ToDictionary enumerate it at the
            // end, before the constructor releases the objects.
            var recipientsEmailsData = recipientsData
                .Select(recipient =>
                {
                    string outlookSmtpAddress = null;
                    string recipientName = null;

                    try
                    {
                        recipientName = recipient.Recipient.Name?.Trim();
                        string recipientEntryId = recipient.Recipient.EntryID;

                        // The cache is keyed by entry ID, so a recipient resolved once, in this or
                        // any other item, skips the property read.
                        if (!EmailHelper.TryGetPrimarySMTPAddressFromCache(recipientEntryId, out outlookSmtpAddress))
                        {
                            // If the read throws, the error is logged and the recipient keeps a
                            // null address, but its name is still added to the map.
                            outlookSmtpAddress = recipient.PropertyAccessor.GetProperty(PrSmtpAddress).ToString().Trim();
                            EmailHelper.AddPrimarySMTPAddressToCache(recipientEntryId, outlookSmtpAddress);
                        }
                    }
                    catch (System.Exception e)
                    {
                        TracingHelper.WriteIfEnabled("Can't resolve outlook property '{0}' with error: {1}", PrSmtpAddress, e.Message);
                    }

                    return new
                    {
                        Name = recipientName,
                        Address = outlookSmtpAddress
                    };
                });

            // OfType<object> drops null entries, so only real COM objects reach the release list.
            objectToDispose.AddRange(recipientsData.Select(recipient => recipient.Recipient).OfType<object>().ToList());
            objectToDispose.AddRange(recipientsData.Select(recipient => recipient.PropertyAccessor).OfType<object>().ToList());

            // Grouping before ToDictionary keeps duplicate names from throwing; with keys "Ops"
            // and "OPS" only the first address is kept.
            return recipientsEmailsData
                .GroupBy(i => i.Name, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.FirstOrDefault().Address, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Redemption counterpart of the Outlook overload: same cache and key rules, but the
        /// address comes from the recipient's fields.
        /// </summary>
        private Dictionary<string, string> ObtainRecipientsInfos(RDORecipients recipients, List<object> objectToDispose)
        {
            return recipients.OfType<RDORecipient>()
                .Select(recipient =>
                {
                    // Runs lazily during ToDictionary, so each recipient is queued for release as
                    // it is enumerated.
                    objectToDispose.Add(recipient);
                    string outlookSmtpAddress = null;
                    string recipientName = null;

                    try
                    {
                        recipientName = recipient.Name?.Trim();
                        string recipientEntryId = recipient.EntryID;

                        if (!EmailHelper.TryGetPrimarySMTPAddressFromCache(recipientEntryId, out outlookSmtpAddress))
                        {
                            // Falls back to the recipient's SMTPAddress when the MAPI field yields
                            // null.
                            outlookSmtpAddress = recipient.Fields[PrSmtpAddress]?.ToString() ?? recipient.SMTPAddress;
                            EmailHelper.AddPrimarySMTPAddressToCache(recipientEntryId, outlookSmtpAddress);
                        }
                    }
                    catch (System.Exception e)
                    {
                        TracingHelper.WriteIfEnabled("Can't resolve outlook property '{0}' with error: {1}", PrSmtpAddress, e.Message);
                    }

                    return new
                    {
                        Name = recipientName,
                        Address = outlookSmtpAddress
                    };
                })
                .GroupBy(i => i.Name, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.FirstOrDefault().Address, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Rebuilds a To/CC/BCC string from Outlook's display text, keeping only names found in
        /// recipientsData. Returns null for null or empty input, and an empty string when nothing
        /// matches.
        /// </summary>
        private string BuildRecipientsString(Dictionary<string, string> recipientsData, string recipients, bool emailOnly = false)
        {
            string result = null;

            if (!string.IsNullOrEmpty(recipients))
            {
                // Empty or whitespace-only pieces, such as one after a trailing delimiter, are
                // removed before matching.
                List<string> addresses = recipients.Split(AddressDelimiter).Where(i => !string.IsNullOrWhiteSpace(i)).ToList();

                StringBuilder sb = new StringBuilder();
                string accumulator = string.Empty;

                for (int index = 0; index < addresses.Count; index++)
                {
                    // Display names can themselves contain the delimiter, so pieces are rejoined
                    // until they form a known name. Example: "Team; North; Ops" with keys "Team;
                    // North" and "Ops": "Team" misses, "Team; North" matches, and then "Ops"
                    // matches.
                    accumulator = string.IsNullOrEmpty(accumulator) ? addresses[index] : accumulator + AddressDelimiter + addresses[index];

                    var recipientName = accumulator.Trim();

                    // Lookup ignores case, following the dictionary's comparer; a piece that never
                    // completes a known name is left out of the result.
                    if (recipientsData.TryGetValue(recipientName, out var outlookSmtpAddress))
                    {
                        sb.Append(emailOnly ? outlookSmtpAddress : string.Format(MailNameAddressFormat, recipientName, outlookSmtpAddress));
                        accumulator = string.Empty;

                        // Separator is added only when more pieces follow the matched name.
                        if (index < addresses.Count - 1)
                        {
                            sb.Append(AddressDelimiter);
                            sb.Append(Space);
                        }
                    }
                }

                result = sb.ToString();
            }

            return result;
        }

        /// <summary>
        /// Joins every entry of recipientsData as "Name (address)" or address only, separated by ";
        /// ". An empty dictionary gives an empty string, not null.
        /// </summary>
        private string GetRecipientsString(Dictionary<string, string> recipientsData, bool emailOnly = false)
        {
            StringBuilder result = new StringBuilder();

            foreach (var key in recipientsData.Keys)
            {
                var email = recipientsData[key];

                result.Append(emailOnly ? email : string.Format(MailNameAddressFormat, key, email));

                // Keys are unique, so this only omits the separator after the final entry.
                if (key != recipientsData.Keys.Last())
                {
                    result.Append(AddressDelimiter);
                    result.Append(Space);
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Reads the SMTP address for an entry ID, using the shared cache first. The method takes
        /// ownership of accessor and always releases it, so callers pass a freshly fetched
        /// PropertyAccessor. On a read failure it logs and returns null.
        /// </summary>
        private string GetSmtpAddress(string entryId, PropertyAccessor accessor)
        {
            string recipientSmtpAddress = null;

            try
            {
                if (!EmailHelper.TryGetPrimarySMTPAddressFromCache(entryId, out recipientSmtpAddress))
                {
                    recipientSmtpAddress = accessor.GetProperty(PrSmtpAddress).ToString();
                    EmailHelper.AddPrimarySMTPAddressToCache(entryId, recipientSmtpAddress);
                }
            }
            catch (System.Exception e)
            {
                TracingHelper.WriteIfEnabled("Can't resolve outlook property '{0}' with error: {1}", PrSmtpAddress, e.Message);
            }
            finally
            {
                marshalWrapper.ReleaseComObject(accessor);
                accessor = null;
            }

            return recipientSmtpAddress;
        }

        /// <summary>
        /// Resolves a sender or receiver to an SMTP address. Non-Exchange addresses are returned as
        /// given. Exchange ones are read from addressEntry, and if the result is not a valid
        /// address the Exchange user's primary SMTP address is used. The addressEntry is released
        /// only when the caller passes disposeAddressEntry.
        /// </summary>
        private string GetSmtpAddress(string emailType, string senderEmailAddress, AddressEntry addressEntry, bool disposeAddressEntry)
        {
            try
            {
                if (emailType != SenderEmailTypeEx)
                {
                    return senderEmailAddress;
                }

                // An Exchange address with no resolvable entry yields null rather than the raw
                // Exchange address.
                if (addressEntry == null)
                {
                    return null;
                }

                var senderSMTPAddress = GetSmtpAddress(addressEntry.ID, addressEntry.PropertyAccessor);

                // The property read can return null or a non-SMTP value for directory entries, so
                // a failed validation triggers the Exchange-user path.
                if (!emailAddressValidationHelper.IsValidEmail(senderSMTPAddress))
                {
                    if (addressEntry.AddressEntryUserType == OlAddressEntryUserType.olExchangeUserAddressEntry ||
                        addressEntry.AddressEntryUserType == OlAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                    {
                        ExchangeUser exchangeUser = addressEntry.GetExchangeUser();

                        // This cache entry is keyed by the Exchange user's ID, separate from the
                        // address entry's ID used above.
                        if (EmailHelper.TryGetPrimarySMTPAddressFromCache(exchangeUser.ID, out senderSMTPAddress))
                        {
                            return senderSMTPAddress;
                        }

                        senderSMTPAddress = exchangeUser.NullCheck(user => user.PrimarySmtpAddress);
                        EmailHelper.AddPrimarySMTPAddressToCache(exchangeUser.ID, senderSMTPAddress);
                    }
                }

                // For entries that are not Exchange users, an invalid value from the property read
                // is returned as is.
                return senderSMTPAddress;
            }
            finally
            {
                // Runs on every return path, including the early ones for non-Exchange types and a
                // null entry.
                if (disposeAddressEntry)
                {
                    marshalWrapper.ReleaseComObject(addressEntry);
                    addressEntry = null;
                }
            }
        }

        /// <summary>
        /// False because GetMeetingFrom owns the AddressEntry and releases it in its own finally
        /// block.
        /// </summary>
        private string GetSenderSMTPAddress(MeetingItem mail, AddressEntry entry)
        {
            return GetSmtpAddress(mail.SenderEmailType, mail.SenderEmailAddress, entry, false);
        }

        /// <summary>
        /// A null entry gives null; otherwise the entry's address is read by entry ID through a new
        /// PropertyAccessor that the callee releases.
        /// </summary>
        private string GetSenderSMTPAddress(AddressEntry entry)
        {
            return entry == null ? null : GetSmtpAddress(entry.ID, entry.PropertyAccessor);
        }

        /// <summary>
        /// Returns null only when both parts are null; with one missing, the other still appears,
        /// e.g. "Ops ()".
        /// </summary>
        private string FormatFromProperty(string senderEmail, string senderName)
        {
            return (senderName == null && senderEmail == null) ? null : string.Format(MailNameAddressFormat, senderName, senderEmail);
        }

        /// <summary>
        /// Unlike meetings, appointments skip the sender-type check and always read the organizer's
        /// address from its entry.
        /// </summary>
        private string GetAppointmentFrom(AppointmentItem appointmentItem, bool emailOnly = false)
        {
            // appointmentItem.PropertyAccessor is fetched inline and GetMeetingOrganizer releases
            // it.
            AddressEntry senderAddressEntry = GetMeetingOrganizer(appointmentItem.PropertyAccessor);
            if (senderAddressEntry == null)
            {
                return null;
            }

            try
            {
                string senderSMTPAddress = GetSenderSMTPAddress(senderAddressEntry);
                return emailOnly ? senderSMTPAddress : FormatFromProperty(senderSMTPAddress, senderAddressEntry.Name);
            }
            finally
            {
                marshalWrapper.ReleaseComObject(senderAddressEntry);
                senderAddressEntry = null;
            }
        }

        /// <summary>
        /// Uses the meeting's sender email type, so a non-Exchange sender returns
        /// SenderEmailAddress and the organizer entry supplies only the name.
        /// </summary>
        private string GetMeetingFrom(MeetingItem meetingItem, bool emailOnly = false)
        {
            AddressEntry senderAddressEntry = GetMeetingOrganizer(meetingItem.PropertyAccessor);
            if (senderAddressEntry == null)
            {
                return null;
            }

            try
            {
                string senderSMTPAddress = GetSenderSMTPAddress(meetingItem, senderAddressEntry);
                return emailOnly ? senderSMTPAddress : FormatFromProperty(senderSMTPAddress, senderAddressEntry.Name);
            }
            finally
            {
                marshalWrapper.ReleaseComObject(senderAddressEntry);
                senderAddressEntry = null;
            }
        }

        /// <summary>
        /// Resolves the sent-representing entry ID to an AddressEntry through the Outlook session.
        /// Returns null if any step throws, and releases both the passed accessor and the session,
        /// so callers must not reuse the accessor.
        /// </summary>
        private AddressEntry GetMeetingOrganizer(PropertyAccessor propertyAccessor)
        {
            NameSpace nameSpace = null;

            try
            {
                // The property holds binary data; BinaryToString converts it into the string form
                // that GetAddressEntryFromID expects.
                string entryID = propertyAccessor.BinaryToString(propertyAccessor.GetProperty(PrSentRepresentingEntryId));
                nameSpace = outlookDataHelper.GetOutlookApplicationSession();
                // The returned AddressEntry is owned by the caller, which must release it.
                return nameSpace.GetAddressEntryFromID(entryID);
            }
            catch (System.Exception e)
            {
                TracingHelper.WriteIfEnabled("Can't resolve outlook property '{0}' with error: {1}", PrSentRepresentingEntryId, e.Message);
                return null;
            }
            finally
            {
                marshalWrapper.ReleaseComObject(propertyAccessor);
                marshalWrapper.ReleaseComObject(nameSpace);
                propertyAccessor = null;
                nameSpace = null;
            }
        }

        private object GetProperty(object item, string propName)
        {
            return item.GetType().InvokeMember(propName, System.Reflection.BindingFlags.GetProperty, null, item, null);
        }
    }
}
