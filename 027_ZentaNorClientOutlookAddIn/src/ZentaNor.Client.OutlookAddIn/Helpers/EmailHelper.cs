/*
 * Wraps the Outlook object model and Redemption calls the add-in needs for a message. It picks
 * which addresses to suggest for the message, saves items, and exports a body to EML without its
 * visible attachments. It also finds the sent-mail folder, reads entry IDs and user properties,
 * and opens attached .msg/.eml files. COM objects obtained along the way go into per-call lists
 * that marshalWrapper releases in finally blocks, while objects handed back to callers are left
 * for them to release. EML export copies the message into a hidden folder of the same store,
 * strips attachments, saves it, rewrites ATTENDEE/ORGANIZER lines and then deletes the copy. A
 * static, lock-guarded dictionary caches primary SMTP addresses by user ID across all instances.
 */
using Microsoft.Office.Interop.Outlook;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Infrastructure.Tracing;
using ZentaNor.Client.OutlookAddIn.Interfaces;
using ZentaNor.EmailManagement.OutlookUtilities;
using Redemption;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace ZentaNor.Client.OutlookAddIn.Helpers
{
    public class EmailHelper : IEmailHelper
    {
        /// <summary>
        /// MAPI property set to true on every folder that GetOrCreateHiddenFolder creates, so the
        /// folder is marked hidden.
        /// </summary>
        private const string HiddenFolderProperty = "http://schemas.microsoft.com/mapi/proptag/0x10F4000B";
        private const string EnterpriseVault = @"ENTERPRISEVAULT";

        /// <summary>
        /// Top-level folder name used by SaveRdoMessageBodyAsEmlInternal for its temporary copies.
        /// GetOrCreateHiddenFolder matches it case-sensitively.
        /// </summary>
        private const string EmlConversionFolder = "renviDexConvertEmlTempFolder";

        /// <summary>PidName MAPI property for the 'Class'</summary>
        private const string PidNameMapiProperty = "http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/content-class/0x0000001F";

        /// <summary>
        /// Transport header property read by IsSentItem; when it is absent or empty, the item
        /// counts as sent.
        /// </summary>
        private const string PrMailHeaderTag = "http://schemas.microsoft.com/mapi/proptag/0x007D001E";

        /// <summary>
        /// Named property that SetNdItemIdForNewEmail writes the ndItemId into.
        /// </summary>
        private const string NdOutlookItemIdProperty = "http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/ndOutlookItemId";

        /// <summary>
        /// Error bits tested in GetSaveSentMessageFolderOom. A COMException whose ErrorCode
        /// contains all of these bits is not logged before the fallback runs.
        /// </summary>
        private const long SaveSentMessageFolderErrorCode = 0x8007000EL;

        /// <summary>
        /// Save type passed to RDOMail.SaveAs when writing the temporary copy out as an EML file.
        /// </summary>
        private const rdoSaveAsType EmlSaveAsType = (rdoSaveAsType)1036;

        /// <summary>
        /// Extensions accepted by IsOutlookMessageExtension. Referencing the constants declared
        /// below is valid because they are compile-time constants.
        /// </summary>
        private static readonly string[] messageExtensions = { MsgExtension, EmlExtension };

        /// <summary>The amount of time to wait for an Email to be sent before we treat it as not recently sent</summary>
        /// <remarks>This is used as work around because the MailItem.Sent flag is not always updated to true.</remarks>
        private const int AmountOfTimeToTreatItemAsSentRecently = 30000; //30 seconds

        /// <summary>
        /// Shared by all instances and never evicted here. Keys use the default case-sensitive
        /// string comparer, and every access goes through SmtpCacheLockObject.
        /// </summary>
        private static readonly Dictionary<string, string> SmtpAddressesCache = new Dictionary<string, string>();
        private static readonly object SmtpCacheLockObject = new object();

        public const string MsgExtension = ".msg";
        public const string EmlExtension = ".eml";

        private readonly IExceptionLogger exceptionLogger;
        private readonly IMarshalWrapper marshalWrapper;
        private readonly IOutlookDataHelper outlookDataHelper;
        private readonly IOutlookUtilities outlookUtilities;

        public EmailHelper(IExceptionLogger exceptionLogger, IMarshalWrapper marshalWrapper, IOutlookDataHelper outlookDataHelper
            , IOutlookUtilitiesFactory outlookUtilitiesFactory)
        {
            this.exceptionLogger = exceptionLogger;
            this.marshalWrapper = marshalWrapper;
            this.outlookDataHelper = outlookDataHelper;
            // The utilities instance is taken from the factory once and reused for every RDO
            // session and MAPI property call.
            outlookUtilities = outlookUtilitiesFactory.OutlookUtilitiesInstance;
        }

        public static bool TryGetPrimarySMTPAddressFromCache(string userId, out string address)
        {
            lock (SmtpCacheLockObject)
            {
                // A null userId makes the dictionary throw ArgumentNullException.
                return SmtpAddressesCache.TryGetValue(userId, out address);
            }
        }

        public static void AddPrimarySMTPAddressToCache(string userID, string address)
        {
            lock (SmtpCacheLockObject)
            {
                // Dictionary.Add throws ArgumentException when the user ID is already cached, so
                // callers should check TryGetPrimarySMTPAddressFromCache first.
                SmtpAddressesCache.Add(userID, address);
            }
        }

        /// <summary>
        /// Determines if the item is basically newly created
        /// </summary>
        /// <param name="item">The appointment</param>
        /// <returns>indicates if the appointment is basically newly created</returns>
        private bool IsNewAppointment(AppointmentItem item)
        {
            if (item != null)
            {
                DateTime now = DateTime.Now;
                const int AcceptableMarginInMilliseconds = 1000;

                // True when CreationTime is within one second of now, or lies in the future.
                // Example: created 500 ms ago gives true, created 2 s ago gives false, created 5 s
                // ahead gives true through the second clause.
                return Math.Abs(now.Ticks - item.CreationTime.Ticks) < (TimeSpan.TicksPerMillisecond * AcceptableMarginInMilliseconds) || now.Subtract(item.CreationTime).TotalMilliseconds < 0;
            }

            return false;
        }

        private List<string> GetMailAddressesArrayFromString(string mails)
        {
            // Splits on ';' only, without trimming, so "a@x; b@y" gives "a@x" and " b@y". The ??
            // guarantees callers never receive null.
            return mails.NullCheck(m => m.Split(';').ToList()) ?? new List<string>();
        }

        private string GetCurrentUserEmailByFolder(MAPIFolder folder, string from)
        {
            var folderStore = folder.Store;

            // Walks every account and returns the SMTP address of the first one whose delivery
            // store has the same StoreID as the folder's store. If none matches, the supplied from
            // value is returned.
            foreach (object accountObj in outlookDataHelper.GetOutlookApplicationSession().Accounts)
            {
                Account account = null;

                Store deliveryStore = null;
                try
                {
                    account = accountObj as Account;

                    deliveryStore = account?.DeliveryStore;

                    if (account != null && deliveryStore != null && deliveryStore.StoreID == folderStore.StoreID)
                    {
                        return account.SmtpAddress;
                    }
                }
                catch (System.Exception ex)
                {
                    // A failing account is logged and skipped, so one broken account does not stop
                    // the search.
                    exceptionLogger.Log(ex, true);
                }
                finally
                {
                    // SmtpAddress is read before this finally runs, so releasing the account after
                    // a match does not affect the returned string.
                    marshalWrapper.ReleaseComObject(account);
                    marshalWrapper.ReleaseComObject(deliveryStore);
                }
            }

            return from;
        }

        private bool IsSentItem(dynamic outlookItem)
        {
            bool result = false;
            try
            {
                // A missing header throws COMException (handled below), while an empty header
                // returns an empty string. Both cases mark the item as sent; any other exception
                // propagates to IsRecentlySentItem.
                if (string.IsNullOrEmpty((string)outlookItem.PropertyAccessor.GetProperty(PrMailHeaderTag)))
                {
                    result = true;
                }
            }
            catch (COMException)
            {
                // The transport header property is absent on locally composed items
                result = true;
            }

            return result;
        }

        private bool IsItemSentRecently(dynamic outlookItem)
        {
            // Example: an item sent 10 s ago gives 10000 < 30000, so true. A SentOn in the future
            // gives a negative span and is also treated as recent.
            return DateTime.UtcNow.Subtract(Convert.ToDateTime(outlookItem.SentOn.ToUniversalTime())).TotalMilliseconds <
                AmountOfTimeToTreatItemAsSentRecently;
        }

        private bool SaveRdoMessageBodyAsEmlInternal(RDOMail rdoMail, string filePath, List<object> objectsToDispose)
        {
            // Everything acquired here is put in the caller's objectsToDispose list, and the
            // caller releases it after the temporary item has been deleted.
            var itemAddedToHiddenFolder = false;
            RDOMail rdoTempMail = null;
            try
            {
                var store = rdoMail.Store;
                objectsToDispose.Add(store);

                var conversionFolder = GetOrCreateHiddenFolder(EmlConversionFolder, store);
                objectsToDispose.Add(conversionFolder);

                //Copy email to hidden folder in order to remove attachments. 
                rdoTempMail = conversionFolder.Items.Add(rdoMail.MessageClass);
                objectsToDispose.Add(rdoTempMail);
                // Set only after Add succeeds, so the finally block never tries to delete an item
                // that was not created.
                itemAddedToHiddenFolder = true;

                // The copy is saved before attachments are touched so that stripping them never
                // alters the original message.
                rdoMail.CopyTo(rdoTempMail);
                rdoTempMail.Save();

                //remove all attachments from the item in the temp folder.
                var attachments = rdoTempMail.Attachments;
                objectsToDispose.Add(attachments);
                // Runs backwards over the 1-based collection so that deleting an item does not
                // shift the indexes still to be visited. Hidden attachments are kept.
                for (var i = attachments.Count; i >= 1; i--)
                {
                    var attachment = attachments.Item(i);
                    objectsToDispose.Add(attachment);

                    if (!attachment.Hidden)
                    {
                        attachment.Delete();
                    }

                    // Each attachment is released and removed from the list at once so the
                    // caller's final release does not hit it a second time.
                    marshalWrapper.ReleaseComObject(attachment);
                    objectsToDispose.Remove(attachment);
                }

                marshalWrapper.ReleaseComObject(attachments);
                objectsToDispose.Remove(attachments);

                rdoTempMail.SaveAs(filePath, EmlSaveAsType);

                // Post-processes the written file in place, so it must run after SaveAs has
                // produced it.
                EnsureAttendeesAndOrganizerFormat(filePath);

                return true;
            }
            finally
            {
                // Deletes the temporary copy from the hidden folder whether or not the export
                // succeeded. Exceptions still propagate to the caller after this.
                if (itemAddedToHiddenFolder && rdoTempMail != null)
                {
                    rdoTempMail.Delete();
                }
            }
        }

        /// <summary>
        /// We convert some recipient entries in exchange to a SMTP.<br/>
        /// This causes issues in Decorator for parsing the attendees and the organizer (is is fixed in Decorator in newer version). <br/>
        /// Here we transform back to the raw EX format.
        /// </summary>
        /// <param name="filePath">Path to the temp EML file with the attendees and organizer</param>
        private void EnsureAttendeesAndOrganizerFormat(string filePath)
        {
            // start captures "ATTENDEE" or "ORGANIZER" with its CN parameter up to the last
            // ":mailto:" or ";mailto:" on the line. end lazily takes everything up to the next run
            // of capitals followed by ':'.
            Regex attendeesRegex = new Regex("(?<start>ATTENDEE[:;]CN.*)(?<mailto>[:;]mailto:)(?<end>[\\s\\S]*?)(?<nextHeader>[A-Z]*:)");
            Regex organierRegex = new Regex("(?<start>ORGANIZER[:;]CN.*)(?<mailto>[:;]mailto:)(?<end>[\\s\\S]*?)(?<nextHeader>[A-Z]*:)");
            string fileContent = File.ReadAllText(filePath);
            fileContent = attendeesRegex.Replace(fileContent, match => $"{match.Groups["start"]};{match.Groups["end"]}{match.Groups["nextHeader"]}");
            fileContent = organierRegex.Replace(fileContent, match => $"{match.Groups["start"]};{match.Groups["end"]}{match.Groups["nextHeader"]}");
            // The whole file is read into memory and rewritten with File.WriteAllText's default
            // encoding.
            File.WriteAllText(filePath, fileContent);
        }

        private MAPIFolder GetSaveSentMessageFolderRdo(RDOMail item)
        {
            var objectsToDispose = new List<object>();
            try
            {
                RDOStore store = item.Store;
                objectsToDispose.Add(store);

                // Uses the default Sent Items folder of the item's own RDO store, rather than any
                // per-item setting.
                RDOFolder sentFolder = store.GetDefaultFolder(rdoDefaultFolders.olFolderSentMail);
                objectsToDispose.Add(sentFolder);

                // The RDO folder is reopened through the Outlook session by entry ID, so the
                // returned MAPIFolder is a separate object that the caller owns. The RDO store and
                // folder are released in the finally block.
                return outlookDataHelper.GetOutlookApplicationSession().GetFolderFromID(sentFolder.EntryID);
            }
            finally
            {
                marshalWrapper.ReleaseComObjects(objectsToDispose);
            }
        }

        private MAPIFolder GetSaveSentMessageFolderOom(object item)
        {
            MAPIFolder folder = null;
            try
            {
                // For a MailItem, its own SaveSentMessageFolder is returned directly, even when it
                // is null. The fallback below is reached only when this property throws or the
                // item is another type.
                if (item is MailItem mailItem)
                {
                    return mailItem.SaveSentMessageFolder;
                }
            }
            catch (COMException x)
            {
                // Errors whose code contains all the bits of SaveSentMessageFolderErrorCode are
                // not logged; other COM errors are logged. In both cases the method falls back to
                // the default folder.
                if ((x.ErrorCode & SaveSentMessageFolderErrorCode) != SaveSentMessageFolderErrorCode)
                {
                    exceptionLogger.Log(x, true);
                }
            }

            var objectsToDispose = new List<object>();

            try
            {
                dynamic parentFolder = null;

                // Only these five item types are resolved; any other object leaves parentFolder
                // null and the method returns null.
                if (item is MailItem)
                {
                    parentFolder = (item as MailItem).Parent;
                }
                else if (item is AppointmentItem)
                {
                    parentFolder = (item as AppointmentItem).Parent;
                }
                else if (item is MeetingItem)
                {
                    parentFolder = (item as MeetingItem).Parent;
                }
                else if (item is ReportItem)
                {
                    parentFolder = (item as ReportItem).Parent;
                }
                else if (item is SharingItem)
                {
                    parentFolder = (item as SharingItem).Parent;
                }

                if (parentFolder != null)
                {
                    objectsToDispose.Add(parentFolder);

                    var store = parentFolder.Store;

                    if (store != null)
                    {
                        objectsToDispose.Add(store);

                        // The returned folder is not added to objectsToDispose, so only the parent
                        // folder and store are released here and the caller owns the result.
                        folder = store.GetDefaultFolder(OlDefaultFolders.olFolderSentMail);
                    }
                }

                return folder;
            }
            finally
            {
                marshalWrapper.ReleaseComObjects(objectsToDispose);
            }
        }

        private string GetRandomFile(string extension)
        {
            // GetRandomFileName yields a name such as "abcd1234.xyz"; ChangeExtension swaps ".xyz"
            // for the requested extension. No file is created here.
            return Path.ChangeExtension(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), extension);
        }

        private RDOMail CreateRDOMailFormEmlFile(string sourceFilePath, List<string> tempFilesForDeleting, List<object> objectsToDispose)
        {
            RDOSession session = outlookUtilities.GetCurrentOutlookRdoSession();
            objectsToDispose.Add(session);

            // Path.GetExtension(".msg") returns ".msg", so this yields a random temp path ending
            // in .msg.
            string tempMsgFile = GetRandomFile(Path.GetExtension(MsgExtension));
            // The new message is backed by the MSG file at tempMsgFile, and the RFC822 content is
            // imported into it on the next line.
            RDOMail mail = session.CreateMessageFromMsgFile(tempMsgFile);

            mail.Import(sourceFilePath, rdoSaveAsType.olRFC822);

            //We have to make sure the eml is cleaned after reading contents
            tempFilesForDeleting.Add(tempMsgFile);

            return mail;
        }

        public string GetFirstSuggestedEmailAddressFromOutlookDocument(OutlookMessageRecipientsInfo messageRecipientsInfo, bool? isIncoming = null)
        {
            var suggestedEmailAddresses = GetSuggestedEmailAddressesFromOutlookDocument(messageRecipientsInfo, isIncoming);
            // Returns null both when no address is found and when the lookup failed and returned
            // null.
            return suggestedEmailAddresses?.FirstOrDefault();
        }

        public List<string> GetSuggestedEmailAddressesFromOutlookDocument(OutlookMessageRecipientsInfo messageRecipientsInfo, bool? isIncoming = null)
        {
            // This is the only exception that escapes the method; failures after this point are
            // logged and turn into a null result.
            if (messageRecipientsInfo == null)
            {
                throw new ArgumentNullException(nameof(messageRecipientsInfo));
            }

            try
            {
                // Lazy wrappers keep each field from being split until the direction logic
                // actually needs it.
                var fromAddresses = new Lazy<IEnumerable<string>>(() =>
                    GetMailAddressesArrayFromString(messageRecipientsInfo.FromEmailOnly));

                var toAddresses = new Lazy<IEnumerable<string>>(() =>
                    GetMailAddressesArrayFromString(messageRecipientsInfo.ToEmailOnly));

                var ccAddresses = new Lazy<IEnumerable<string>>(() =>
                    GetMailAddressesArrayFromString(messageRecipientsInfo.CCEmailOnly));

                var bccAddresses = new Lazy<IEnumerable<string>>(() =>
                    GetMailAddressesArrayFromString(messageRecipientsInfo.BCCEmailOnly));


                //If 'isIncoming' has no value try to guess from version.
                //However, we may not always be able to obtain the data about WasSent. In this case we ignore it.
                if (!isIncoming.HasValue)
                {
                    // An explicit WasSent of false means outgoing; true or unknown leaves the
                    // direction to the account-based guess below.
                    if (messageRecipientsInfo.WasSent.HasValue)
                    {
                        if (!messageRecipientsInfo.WasSent.Value)
                        {
                            isIncoming = false;
                        }
                    }
                }

                //If 'isIncoming' is still empty (we couldn't obtain WasSent) try to guess from the current account
                if (!isIncoming.HasValue)
                {
                    // GetMailAddressesArrayFromString never returns null, so this branch always
                    // runs and isIncoming is always set before it is read below.
                    if (fromAddresses.Value != null)
                    {
                        Explorer currentExplorer = null;
                        try
                        {
                            // A failure to get the active explorer is logged, and the method
                            // continues with the From value as the current user.
                            currentExplorer = Globals.ThisAddIn.Application.ActiveExplorer();
                        }
                        catch (System.Exception ex)
                        {
                            exceptionLogger.Log(ex, true);
                        }

                        var currentFolder = currentExplorer?.CurrentFolder;
                        // Uses the account owning the store of the folder being viewed, falling
                        // back to the message's From value.
                        string currentUserEmail = currentFolder?.Store != null
                            ? GetCurrentUserEmailByFolder(currentFolder, messageRecipientsInfo.From)
                            : messageRecipientsInfo.From;

                        if (string.IsNullOrEmpty(currentUserEmail))
                        {
                            currentUserEmail = messageRecipientsInfo.From;
                        }

                        isIncoming = !fromAddresses.Value.Any(address => address.ToLowerInvariant().Contains(currentUserEmail.ToLowerInvariant()));

                        TracingHelper.WriteIfEnabled($"GetSuggestedEmailAddressesFromOutlookDocument. currentUserEmail :{currentUserEmail}. fromAddresses :{string.Join("; ", fromAddresses.Value)}. currentExplorer Folder: {currentExplorer?.CurrentFolder}. New isIncoming :{isIncoming}.");
                    }
                }

                // Incoming messages suggest their senders; outgoing ones suggest their To
                // recipients.
                var suggestedEntries = isIncoming.Value ? fromAddresses.Value.ToList() : toAddresses.Value.ToList();

                // Fallback order is primary list, then CC, then BCC, taking the first that is
                // non-empty.
                if (!suggestedEntries.Any())
                {
                    suggestedEntries = ccAddresses.Value.ToList();
                }

                if (!suggestedEntries.Any())
                {
                    suggestedEntries = bccAddresses.Value.ToList();
                }

                // Trimming happens here, because the splitter leaves the spaces that follow ';'.
                return suggestedEntries.Select(address => address.Trim()).ToList();
            }
            catch (System.Exception e)
            {
                //eat
                exceptionLogger.Log(e, true);
                // Callers must handle null as well as an empty list.
                return null;
            }
        }

        public void SaveMessageItem(object item)
        {
            // Saves only the five supported item types; any other object is silently ignored and
            // no exception is thrown.
            if (item is MailItem)
            {
                (item as MailItem).Save();
                return;
            }

            if (item is AppointmentItem)
            {
                (item as AppointmentItem).Save();
                return;
            }

            if (item is MeetingItem)
            {
                (item as MeetingItem).Save();
                return;
            }

            if (item is ReportItem)
            {
                (item as ReportItem).Save();
                return;
            }

            if (item is SharingItem)
            {
                (item as SharingItem).Save();
            }
        }

        public bool SaveMessageBodyAsEml(object item, string filePath)
        {
            var objectsToDispose = new List<object>();

            try
            {
                var session = outlookUtilities.GetCurrentOutlookRdoSession();
                objectsToDispose.Add(session);

                // The OOM item is reopened in Redemption by its entry ID. An empty ID means
                // nothing is exported and the method returns false.
                var entryId = item.GetOutlookItemEntryID();
                if (!string.IsNullOrEmpty(entryId))
                {
                    var rdoMail = session.GetMessageFromID(entryId);
                    objectsToDispose.Add(rdoMail);

                    // The internal routine adds its COM objects to the same list, so the finally
                    // block here releases them all together.
                    SaveRdoMessageBodyAsEmlInternal(rdoMail, filePath, objectsToDispose);
                    return true;
                }
            }
            catch(System.Exception e)
            {
                // Any failure, including one from the conversion, is logged and reported as false.
                exceptionLogger.Log(e, true);
            }
            finally
            {
                marshalWrapper.ReleaseComObjects(objectsToDispose);
            }

            return false;
        }

        public bool SaveRdoMessageBodyAsEml(RDOMail item, string filePath)
        {
            // The passed RDOMail is not added to the list, so it stays owned by the caller and is
            // not released here.
            var objectsToDispose = new List<object>();

            try
            {
                SaveRdoMessageBodyAsEmlInternal(item, filePath, objectsToDispose);
                return true;
            }
            catch (System.Exception e)
            {
                exceptionLogger.Log(e, true);
            }
            finally
            {
                marshalWrapper.ReleaseComObjects(objectsToDispose);
            }

            return false;
        }

        public MAPIFolder GetSaveSentMessageFolder(object item)
        {
            // RDO messages are resolved through their store; anything else goes through the
            // Outlook object model.
            if (item is RDOMail rdoMail)
            {
                return GetSaveSentMessageFolderRdo(rdoMail);
            }

            return GetSaveSentMessageFolderOom(item);
        }

        public string GetEntryId(object item)
        {
            // Supports the same five item types as SaveMessageItem; any other object gives null.
            if (item is MailItem mailItem)
            {
                return mailItem.EntryID;
            }

            if (item is MeetingItem meetingItem)
            {
                return meetingItem.EntryID;
            }

            if (item is AppointmentItem appointmentItem)
            {
                return appointmentItem.EntryID;
            }

            if (item is ReportItem reportItem)
            {
                return reportItem.EntryID;
            }

            if (item is SharingItem sharingItem)
            {
                return sharingItem.EntryID;
            }

            return null;
        }

        public bool IsRecentlySentItem(object outlookItem)
        {
            bool result = false;

            /*
             follow approach suggested here http://www.missingmanuals.com/cms/img/dynvis/appoutsecsol/figures/img5.gif
            */
            try
            {
                // Short-circuits, so SentOn is only read when the transport header is present and
                // non-empty. Any exception, for example from an item without SentOn, is logged and
                // yields false.
                result = IsSentItem(outlookItem) || IsItemSentRecently(outlookItem);
            }
            catch (System.Exception e)
            {
                exceptionLogger.Log(e, true);
            }

            return result;
        }

        public RDOFolder GetOrCreateHiddenFolder(string folderName, RDOStore store)
        {
            RDOFolder folder;
            // Only direct children of the IPM root are searched, and the name comparison is
            // ordinal and case-sensitive.
            foreach (var fldrObject in store.IPMRootFolder.Folders)
            {
                folder = (RDOFolder)fldrObject;
                if (string.Equals(folder.Name, folderName))
                {
                    return folder;
                }
            }

            // A newly created folder has the hidden property set to true. An existing folder with
            // this name is returned as found, without that property being set.
            folder = store.IPMRootFolder.Folders.Add(folderName);
            folder.set_Fields(HiddenFolderProperty, true);

            return folder;
        }

        // Sets ndItemID on the given outlook item when it is a new appointment or has not been sent yet
        public bool SetNdItemIdForNewEmail(dynamic outlookItem, string ndItemId)
        {
            try
            {
                // For items that are not appointments, the 'as' cast gives null, IsNewAppointment
                // returns false, and only the Sent flag decides.
                if (outlookItem != null && (IsNewAppointment(outlookItem as AppointmentItem) || !outlookItem.Sent))
                {
                    // The value is passed with saveItem false and overrideExistingValue true, and
                    // the call's result is returned as is.
                    var ndItemIdAlreadyExists = outlookUtilities.SetMapiCustomProperty(outlookItem, 
                        NdOutlookItemIdProperty, ndItemId, saveItem: false, overrideExistingValue: true);

                    return ndItemIdAlreadyExists;
                }
            }
            catch (System.Exception e)
            {
                // Failures, including dynamic binding errors on items without Sent, are logged and
                // reported as false.
                exceptionLogger.Log(e, true);
            }

            return false;
        }

        // The item's user properties that the add-in keeps its Send and File marks in (ThisAddIn and Ribbon read and set them).
        public UserProperties GetUserPropertiesCollection(object item)
        {
            // Bound dynamically, so any COM item exposing UserProperties works, while other
            // objects throw a binder exception.
            return item == null ? null : (UserProperties)((dynamic)item).UserProperties;
        }

        public UserProperty GetCustomUserPropertyFromMail(object mailItem, string propertyName)
        {
            UserProperties userProperties = null;
            try
            {
                userProperties = GetUserPropertiesCollection(mailItem);
                // Searches custom fields only; null is returned when the property is missing or
                // the item is null.
                return userProperties?.Find(propertyName, true);
            }
            catch (System.Exception e)
            {
                exceptionLogger.Log(e);
                return null;
            }
            finally
            {
                // The collection is released after the property is fetched; the returned
                // UserProperty is left to the caller.
                marshalWrapper.ReleaseComObject(userProperties);
            }
        }

        public UserProperty AddBooleanCustomUserPropertyToCollection(UserProperties userProperties, string propertyName, bool value)
        {
            return AddCustomUserPropertyToCollection(userProperties, propertyName, OlUserPropertyType.olYesNo, value);
        }

        public UserProperty AddStringCustomUserPropertyToCollection(UserProperties userProperties, string propertyName, string value)
        {
            return AddCustomUserPropertyToCollection(userProperties, propertyName, OlUserPropertyType.olText, value);
        }

        private static UserProperty AddCustomUserPropertyToCollection(UserProperties userProperties, string propertyName, OlUserPropertyType type, object value)
        {
            // Reuses an existing custom property of that name, otherwise adds one without adding
            // it to the folder fields. The item itself is not saved here.
            UserProperty property = userProperties.Find(propertyName, true) ?? userProperties.Add(propertyName, type, false, Type.Missing);
            property.Value = value;
            return property;
        }

        public bool IsOutlookMessageExtension(string fileName)
        {
            // Example: "Mail.EML" matches case-insensitively, while "a.msg.txt" does not because
            // only the last extension is compared.
            return messageExtensions.Any(ex => ex.Equals(Path.GetExtension(fileName), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Make a copy of the attachment into a temp file and then calling OpenSharedItem
        /// Extract object from outlook MailItem message, EML message
        /// </summary>
        //https://stackoverflow.com/questions/5291091/is-it-possible-to-run-outlooks-mapifolder-opensshareditem-on-an-eml-file
        //https://www.add-in-express.com/support/post-oom-outlook.php
        public object ExtractMailObjectFromAttachment(string attachmentFileName, Action<string> saveToFileAction)
        {
            var tempFilesForDeleting = new List<string>();
            var objectsToDispose = new List<object>();

            // Other file names return null without invoking saveToFileAction.
            if (IsOutlookMessageExtension(attachmentFileName))
            {
                try
                {
                    // The temp file keeps the attachment's extension so the later EML or MSG check
                    // and loading work on the right format.
                    var emlFileName = GetRandomFile(Path.GetExtension(attachmentFileName));

                    //create empty temp file for later copy purposes
                    File.Create(emlFileName).Dispose();

                    tempFilesForDeleting.Add(emlFileName);

                    //copy attached file to our temp file
                    saveToFileAction(emlFileName);

                    //Eml messages appear to be corrupted
                    //All sources show that Outlook cannot directly opened .eml but it can with .msg. However it was working for a while, so we are looking for more information here...
                    return attachmentFileName.EndsWith(EmlExtension, StringComparison.OrdinalIgnoreCase) ?
                        CreateRDOMailFormEmlFile(emlFileName, tempFilesForDeleting, objectsToDispose) :
                        outlookDataHelper.GetOutlookApplicationSession().OpenSharedItem(emlFileName);
                }
                catch (System.Exception exception)
                {
                    // Failures are only traced, and the method then returns null.
                    TracingHelper.WriteIfEnabled("OpenSharedItem: Unable to obtain EmailItem from attachment: {0}\r\n{1}", attachmentFileName, exception);
                }
                finally
                {
                    // Releases objects such as the RDO session and then deletes every queued temp
                    // file, including the MSG file created for EML imports.
                    marshalWrapper.ReleaseComObjects(objectsToDispose);

                    //Delete temp files
                    foreach (string fileName in tempFilesForDeleting)
                    {
                        fileName.NullCheck(fileNameValue =>
                        {
                            ExceptionHelper.DeleteFileSafe(fileNameValue);
                        });
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Get email attachments
        /// </summary>
        /// <param name="outlookItem">The email item to get attachments for</param>
        /// <param name="isEncrypted">Indicates if the email is encrytped - in that case we won't consider inline images as embedded</param>
        /// <returns>The email attachments</returns>
        public List<AttachmentInfo> GetAttachments(object outlookItem, bool isEncrypted)
        {
            // Takes the non-embedded attachments, keeps those whose name can be read and is
            // non-empty, and wraps each name in an AttachmentInfo.
            return AttachmentsHelper.GetNotEmbeddedAttachments(outlookItem, exceptionLogger, marshalWrapper,
                    isEncrypted).Select(attachment => TryGetAttachmentName(attachment)).Where(i => !string.IsNullOrEmpty(i)).Select(i => new AttachmentInfo(i))
                .ToList();
        }

        /// <summary>
        /// Attempt to get the name of an attachment
        /// </summary>
        /// <param name="attachment">The attachment to get name for</param>
        /// <returns>The name on success of null on failure</returns>
        public string TryGetAttachmentName(Attachment attachment)
        {
            try
            {
                // Reading FileName can throw for some attachments; the null returned then is
                // filtered out by GetAttachments.
                return attachment.FileName;
            }
            catch (System.Exception ex)
            {
                TracingHelper.WriteIfEnabled("Can't resolve outlook attachment name with error: {0}", ex.Message);
                return null;
            }
        }
    }
}
