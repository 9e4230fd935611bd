/*
 * Every session shares the one MAPI object that Initialize receives from Outlook. Message lookups
 * use the calling thread's own session from a ThreadLocal, so Initialize must run before any
 * thread first asks for one. Most read helpers log and swallow errors and return an empty string,
 * null or a default. IsEncryptedItem, the recipients retry and the decrypted-copy methods let
 * exceptions propagate.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Redemption;
using ZentaNor.EmailManagement.OutlookUtilities.Logging;

namespace ZentaNor.EmailManagement.OutlookUtilities
{
    /// <summary>
    /// Reads and writes Outlook items through Redemption (extended MAPI), on the MAPI session of the Outlook profile.
    /// </summary>
    internal sealed class RedemptionManager : IRedemptionManager
    {
        /// <summary>
        /// Outlook keeps its user properties as named properties in the PS_PUBLIC_STRINGS property set.
        /// </summary>
        private const string UserPropertySchemaFormat = "http://schemas.microsoft.com/mapi/string/{{00020329-0000-0000-C000-000000000046}}/{0}";
        /// <summary>
        /// The signed class also starts with the encrypted prefix, so IsEncryptedItem must rule it
        /// out explicitly.
        /// </summary>
        private const string SMimeEncryptedMessageClass = "IPM.Note.SMIME";
        private const string SMimeSignedMessageClass = "IPM.Note.SMIME.MultipartSigned";

        private object mapiObject;
        private RDOSession mainThreadSession;
        /// <summary>
        /// The factory reads mapiObject when a thread first asks, and that thread keeps the
        /// session. A thread that asked before Initialize keeps a session built from the earlier
        /// value.
        /// </summary>
        private readonly ThreadLocal<RDOSession> otherThreadSessions;

        public RedemptionManager()
        {
            otherThreadSessions = new ThreadLocal<RDOSession>(() => new RDOSession { MAPIOBJECT = mapiObject });
        }

        public void Initialize(object outlookApplicationSession)
        {
            mapiObject = outlookApplicationSession;
            mainThreadSession = new RDOSession { MAPIOBJECT = outlookApplicationSession };
        }

        /// <summary>
        /// An RDO session may only be used on the thread that made it: other threads get their own, on the same MAPI session.
        /// </summary>
        public RDOSession GetCurrentOutlookRdoSession(bool isRdoSessionForAnotherThread = true)
        {
            // The default is true, and GetMessage and the decrypted-copy methods call this without
            // an argument. Those callers always use the thread-local session, even on the main
            // thread.
            return isRdoSessionForAnotherThread ? otherThreadSessions.Value : mainThreadSession;
        }

        public string GetStringCustomProperty(string entryId, string propertyName)
        {
            return GetCustomProperty<object>(entryId, propertyName)?.ToString() ?? string.Empty;
        }

        public T GetCustomProperty<T>(string entryId, string propertyName)
        {
            // A null or empty entryId returns default(T) without touching a session. Any exception
            // is logged and also yields default(T).
            var result = default(T);

            if (!string.IsNullOrEmpty(entryId))
            {
                try
                {
                    // The doubled braces become literal braces, so a propertyName of Foo is looked
                    // up as the PS_PUBLIC_STRINGS name ending in /Foo.
                    var value = GetMessage(entryId)?.Fields[string.Format(UserPropertySchemaFormat, propertyName)];

                    // Only an exact type match is taken, and string is the one conversion. For
                    // example, a stored int 5 requested as string gives "5", but requested as long
                    // gives 0.
                    if (value is T typedValue)
                    {
                        result = typedValue;
                    }
                    else if (value != null && typeof(T) == typeof(string))
                    {
                        result = (T)(object)value.ToString();
                    }
                }
                catch (Exception ex)
                {
                    ex.Log(TraceEventType.Error);
                }
            }

            return result;
        }

        public string GetDeletedSearchRootFolderEntryId(RDOStore rdoStore)
        {
            var entryId = rdoStore?.Fields[Constants.PrFinderEntryid];

            // A binary entry id becomes hex without separators: bytes 0A FF give "0A-FF" and then
            // "0AFF". A string is returned as it is, and any other value, or a null store, gives
            // null.
            return entryId is byte[] bytes ? BitConverter.ToString(bytes).Replace("-", string.Empty) : entryId as string;
        }

        public string TryGetMessageIdByRedemption(string entryId, bool forceConnectToExchangeServer)
        {
            var messageId = string.Empty;
            try
            {
                var flags = forceConnectToExchangeServer ? Constants.MapiNoCache | Constants.MapiBestAccess : Constants.MapiBestAccess;
                // The as cast yields null when the field is missing or is not a string. The result
                // can therefore be null, and it stays empty only after an exception.
                messageId = GetMessage(entryId, flags)?.Fields[Constants.PrInternetMessageIdWDasl] as string;
            }
            catch (COMException)
            {
                // The item cannot be reloaded now: its message id is not known yet.
            }
            catch (Exception ex)
            {
                ex.Log(TraceEventType.Error);
            }

            return messageId;
        }

        public string GetCurrentOutlookAccountEmailAddressByRedemption(string entryId)
        {
            string emailAddress = null;
            try
            {
                if (!string.IsNullOrEmpty(entryId))
                {
                    emailAddress = GetMessage(entryId)?.Account?.Name;
                }
            }
            catch (Exception ex)
            {
                ex.Log(TraceEventType.Error);
            }

            return emailAddress;
        }

        public RDORecipients GetRdoRecipients(string entryId)
        {
            RDOMail rdoMail = null;
            try
            {
                rdoMail = GetMessage(entryId);
            }
            catch (Exception ex)
            {
                ex.Log(TraceEventType.Error);
            }

            if (rdoMail?.Recipients == null)
            {
                // A failed first load is only logged, so this retry with the no-cache and
                // best-access flags still runs. It sits outside the try, so its exceptions reach
                // the caller.
                rdoMail = GetMessage(entryId, Constants.MapiNoCache | Constants.MapiBestAccess);
            }

            return rdoMail?.Recipients;
        }

        public string GetSenderEmailAddressByPropertyByRedemption(string entryId)
        {
            string address = string.Empty;
            try
            {
                var rdoMail = string.IsNullOrEmpty(entryId) ? null : GetMessage(entryId);
                if (rdoMail != null)
                {
                    // Exchange senders are read from the property named by
                    // SenderEmailAddressCodeForRedemption, and other senders from
                    // SenderEmailAddress. If either gives nothing, the sender's SMTP address is
                    // tried.
                    address = rdoMail.SenderEmailType != Constants.ExchangeIdentifier
                        ? rdoMail.SenderEmailAddress
                        : rdoMail.Fields[Constants.SenderEmailAddressCodeForRedemption]?.ToString();

                    if (string.IsNullOrEmpty(address))
                    {
                        address = rdoMail.Sender?.SMTPAddress;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged at Information level, and the method still returns an empty
                // string, never null.
                ex.Log(TraceEventType.Information);
            }

            return address ?? string.Empty;
        }

        public bool IsEncryptedItem(string entryId)
        {
            // Not wrapped in a try, so a failed lookup throws. For example, IPM.Note.SMIME counts
            // as encrypted in any letter case, while IPM.Note.SMIME.MultipartSigned does not.
            var messageClass = string.IsNullOrEmpty(entryId) ? null : GetMessage(entryId)?.MessageClass;

            return messageClass != null
                   && messageClass.StartsWith(SMimeEncryptedMessageClass, StringComparison.OrdinalIgnoreCase)
                   && !messageClass.StartsWith(SMimeSignedMessageClass, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A received (sent) encrypted item cannot be changed; a draft that will be sent encrypted can.
        /// </summary>
        public bool IsEncryptedReadOnlyItem(string entryId)
        {
            return IsEncryptedItem(entryId) && GetMessage(entryId).Sent;
        }

        public RDOMail GetDecryptedItem(string entryId)
        {
            return GetMessage(entryId);
        }

        /// <summary>
        /// Copies the decrypted item into the hidden folder of the primary account's store and returns the copy's entry id.
        /// </summary>
        public string CreateDecryptedItemCopy(string entryId, string decryptedItemsFolderName, string primaryOutlookAccount)
        {
            var decryptedItem = GetDecryptedItem(entryId);
            // The store whose name equals primaryOutlookAccount, ignoring case, is used. With no
            // match, the copy goes to the decrypted item's own store.
            var store = GetCurrentOutlookRdoSession().Stores.Cast<RDOStore>().FirstOrDefault(s => string.Equals(s.Name, primaryOutlookAccount, StringComparison.OrdinalIgnoreCase))
                        ?? decryptedItem.Store;

            // Only direct children of the IPM root are searched, and the name must match exactly,
            // case included.
            var folder = store.IPMRootFolder.Folders.Cast<RDOFolder>().FirstOrDefault(f => f.Name == decryptedItemsFolderName);
            if (folder == null)
            {
                folder = store.IPMRootFolder.Folders.Add(decryptedItemsFolderName);
                folder.Fields[Constants.HiddenFolderProperty] = true;
                folder.Save();
            }

            // The copy is created with the source's message class, filled by CopyTo and saved
            // before its EntryID is read.
            var copy = folder.Items.Add(decryptedItem.MessageClass);
            decryptedItem.CopyTo(copy);
            copy.Save();

            return copy.EntryID;
        }

        /// <summary>
        /// Deletes a copy made by <see cref="CreateDecryptedItemCopy"/>; an item outside the decrypted items folder is left alone.
        /// </summary>
        public void DeleteDecryptedItemCopy(string entryId, string storeId, string decryptedItemsFolderName, string primaryOutlookAccount)
        {
            var copy = GetCurrentOutlookRdoSession().GetMessageFromID(entryId, storeId);
            // The parent folder name must equal decryptedItemsFolderName exactly. A null message
            // or parent leaves everything in place.
            if (copy?.Parent?.Name == decryptedItemsFolderName)
            {
                copy.Delete();
            }
        }

        private RDOMail GetMessage(string entryId, int? flags = null)
        {
            var session = GetCurrentOutlookRdoSession();
            return flags.HasValue ? session.GetMessageFromID(entryId, string.Empty, flags.Value) : session.GetMessageFromID(entryId);
        }
    }
}
