/*
 * Wraps one Outlook item (mail, meeting or appointment) behind a common model: derived types
 * supply the raw Outlook properties, and this base class turns them into identifiers, addresses,
 * filing data and change-tracking state. Message id, conversation id, sender and recipients are
 * each resolved through a chain of fallbacks: a custom user property, a MAPI field read through
 * Redemption, the transport headers, and for the message id a repeated forced reload. Filing data
 * lives in user properties on the item, with cabinet ids stored as SHA-512 hashes joined by "|". A
 * JSON snapshot of subject, location, body, recipients and attachments is kept in an external
 * state service under a GUID that is itself persisted as a user property; comparing snapshots
 * decides whether closing prompts for save. Initialize starts tracking after construction, and
 * Dispose detaches handlers and releases the Outlook object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Practices.EnterpriseLibrary.Common.Utility;
using ZentaNor.LorsaZa.Common.Enums;
using ZentaNor.LorsaZa.Common.Helpers;
using ZentaNor.LorsaZa.Common.Interfaces;
using ZentaNor.LorsaZa.Common.Models;
using ZentaNor.LorsaZa.Common.Models.DbCollections;
using ZentaNor.LorsaZa.OutlookAddIn.Interfaces;
using ZentaNor.LorsaZa.OutlookAddIn.Models;
using ZentaNor.ndMail.Common.ContainerInjection;
using Exception = System.Exception;
using Action = System.Action;
using FileAccess = ZentaNor.LorsaZa.Common.Enums.FileAccess;
using IExceptionLogger = ZentaNor.Client.Common.Contracts.Interfaces.IExceptionLogger;

namespace ZentaNor.LorsaZa.OutlookAddIn {
    public abstract partial class OutlookItem : IOutlookItem {
        public bool CanRemoveGfiWhenFiling { get; set; } = true;

        protected readonly IExceptionLogger _exceptionLogger;
        private readonly ISecurityProvider _securityProvider;
        private readonly IOutlookApplicationService _outlookApplicationService;
        private readonly IOutlookItemHelper _outlookItemHelper;
        private readonly IOutlookItemsStateService _outlookItemsStateService;

        /// <summary>
        /// Last serialized auto-refresh snapshot; while null or empty, IsTrackingValueChanged
        /// treats the next call as the baseline and only records it.
        /// </summary>
        private string _automaticRefreshState;
        /// <summary>
        /// Filled by the first GetMessageId call that finds a value; an empty result is not cached,
        /// so later calls run the whole lookup chain again.
        /// </summary>
        private string _cachedMessageId;
        /// <summary>
        /// Starts empty and is only ever overwritten with a non-empty value, so a failed lookup
        /// leaves GetConversationId free to retry on the next call.
        /// </summary>
        private string _cachedConversationId = string.Empty;
        /// <summary>
        /// Shared by AccountName and GetDefaultOutlookAccountExchangeConnectionMode; if the
        /// connection-mode path fills it first, AccountName returns that Redemption value and never
        /// tries the Exchange store lookup.
        /// </summary>
        private string _cachedAccountname;
        /// <summary>
        /// GUID text that keys this item's record in the state service; taken from the
        /// NdOutlookItemDataId user property or freshly generated, and never replaced once set.
        /// </summary>
        private string _outlookItemDataId;
        /// <summary>
        /// Message classes counted as meeting responses; IsMeetingResponse matches them exactly and
        /// case-sensitively.
        /// </summary>
        private static readonly string[] MeetingsResponsesMailClasses = {
            "IPM.Schedule.Meeting.Resp.Neg",
            "IPM.Schedule.Meeting.Resp.Pos",
            "IPM.Schedule.Meeting.Resp.Tent",
            "IPM.OLE.CLASS.{00061055-0000-0000-C000-000000000046}"
        };

        private IOutlookItemCreationService _outlookItemCreationService;
        private IAutoRefreshService _autoRefreshService;
        private IOutlookItemCheckingStateService _checkingStateService;
        /// <summary>
        /// Recorded by Initialize; stored as IsInspectorItem in every saved state and read by
        /// IsItemStateSavingIntoCustomPropertyNeeded.
        /// </summary>
        private bool _isInitializedFromInspector;
        /// <summary>
        /// Recorded by Initialize and used by ShouldItemStateBeUpdated to let a selection-change
        /// instance overwrite a state saved by an inspector instance.
        /// </summary>
        private bool _isSelectionChange;
        /// <summary>
        /// Set by OnBeforeAttachmentAdd and cleared only when OnItemSave skips a save; while set,
        /// each save asks the state service whether the update should be ignored.
        /// </summary>
        protected bool _isAttachmentJustAdded;

        /// <summary>
        /// Raw Outlook values each derived item type must expose; the lookup chains below read them
        /// repeatedly instead of caching them.
        /// </summary>
        public abstract string EntryId { get; }
        public abstract string MessageClass { get; }
        public abstract string Subject { get; }
        public abstract string Location { get; }
        public abstract string ConversationIndex { get; }
        public abstract string Body { get; }
        public abstract string SentDate { get; }
        public abstract PropertyAccessor PropertyAccessor { get; }
        public abstract Recipients Recipients { get; }
        public abstract Attachments Attachments { get; }
        public abstract AddressEntry Sender { get; }
        public abstract string SenderEmailType { get; }
        public abstract bool Sent { get; }
        public abstract Account SendUsingAccount { get; }
        public abstract NameSpace Session { get; }

        /// <summary>
        /// Protected raw values used only inside the fallback chains, for example
        /// SenderEmailAddress as the last sender source for sent non-Exchange items.
        /// </summary>
        protected abstract string SenderEmailAddress { get; }
        protected abstract UserProperties UserProperties { get; }
        protected abstract OlSensitivity Sensitivity { get; }
        protected abstract OlResponseStatus ResponseStatus { get; }

        /// <summary>
        /// Takes the first "Thread-Index:" header line; ConversationIndex is used only when the
        /// header is absent (null), not when the continuation line yields an empty string.
        /// </summary>
        public virtual string ThreadIndex => GetHeaderValue("Thread-Index:") ?? ConversationIndex;

        /// <summary>
        /// Recomputed on every access; the first list holds To recipients and the second CC
        /// recipients, regardless of the tuple names.
        /// </summary>
        public virtual (List<string> senders, List<string> receivers) RecipientsEmailAddresses => GetRecipientsEmailAddresses();

        public virtual string SenderAddress => GetSenderEmailAddress();

        public virtual string SenderName => GetSenderName();

        public bool IsCreatedOnSendAndFile { get; set; }

        public abstract Folder ParentFolder { get; }
        public abstract Folder SaveSentMessageFolder { get; }

        /// <summary>
        /// Only stores the dependencies; nothing reads the Outlook object until Initialize or
        /// another member is called, so derived types must attach their item first.
        /// </summary>
        protected OutlookItem(
            IExceptionLogger exceptionLogger,
            ISecurityProvider securityProvider,
            IOutlookApplicationService outlookApplicationService,
            IOutlookItemCreationService outlookItemCreationService,
            IAutoRefreshService autoRefreshService,
            IOutlookItemCheckingStateService checkingStateService,
            IOutlookItemHelper outlookItemHelper,
            IOutlookItemsStateService outlookItemsStateService) {
            _exceptionLogger = exceptionLogger;
            _securityProvider = securityProvider;
            _outlookApplicationService = outlookApplicationService;
            _outlookItemCreationService = outlookItemCreationService;
            _autoRefreshService = autoRefreshService;
            _checkingStateService = checkingStateService;
            _outlookItemHelper = outlookItemHelper;
            _outlookItemsStateService = outlookItemsStateService;
        }

        #region Events
        /// <summary>
        /// Raised only through InvokePropertyChangedEvent; UnsubscribeEvents drops all handlers at
        /// once by nulling the delegate.
        /// </summary>
        public event Action PropertyChanged;

        #endregion

        #region Initialization

        /// <summary>
        /// For unsent items, ensures the data id exists and is written as a user property without
        /// saving, then starts the checking-state timer with UpdateState as its callback. Only
        /// unsent items opened from an inspector also get auto-refresh tracking and inspector event
        /// subscriptions. Sent items get neither timer nor tracking.
        /// </summary>
        public virtual void Initialize(object item, bool isInitiatedFromInspector = false, bool isSelectionChange = false) {
            // The flags are stored before the timer starts because UpdateState and
            // ShouldItemStateBeUpdated read them.
            _isInitializedFromInspector = isInitiatedFromInspector;
            _isSelectionChange = isSelectionChange;

            if (!Sent) {
                UpdateOutlookItemDataId(true);
                _checkingStateService.GettingItemStateTimerStart(UpdateState);
            }

            if (IsAutoRefreshTrackingOnInspectorNeeded(isInitiatedFromInspector)) {
                _autoRefreshService.Initialize(this);
                HandleInspectorAutoRefreshEvents(SubsriptionAction.Subscribe);
            }
        }
        #endregion

        #region Get_Info_Methods

        /// <summary>
        /// Tries the Redemption account name for the saved message first, then the Exchange account
        /// address of the parent folder's store; a non-null result is cached, but if both return
        /// null the lookup repeats on every access.
        /// </summary>
        public string AccountName {
            get {
                return _cachedAccountname
                       ?? (_cachedAccountname = GetCurrentOutlookAccountEmailAddressByRedemption() ??
                                                GetCurrentOutlookAccountEmailAddress());
            }
        }

        /// <summary>
        /// Runs only for items that are saved and sent, or sent without an EntryId; drafts return
        /// whatever is cached, usually null. Order: the MessageId user property, the MAPI field
        /// through Redemption, the "Message-ID:" header, then up to attemptMaxCounter forced
        /// reloads. The forced reload runs only when the header lookup returns null, meaning no
        /// Message-ID line was found; an empty string from that lookup stops the chain. Only values
        /// found by the last two steps are written back to the user property.
        /// </summary>
        public virtual string GetMessageId(int attemptMaxCounter = 100) {
            if (string.IsNullOrEmpty(_cachedMessageId)) {
                if (IsItemSavedAndSent() || IsExternalItem()) {
                    // Items marked by ClearCustomPropertiesForResentItemAndMarkIt skip the user
                    // property, because a MessageId copied onto them does not belong to this item.
                    var isItemCreatedFromTemplate = IsItemCreatedFromTemplate();
                    if (!isItemCreatedFromTemplate) {
                        _cachedMessageId = GetMessageIdByCustomProperty();
                    }

                    if (string.IsNullOrEmpty(_cachedMessageId)) {
                        _cachedMessageId = GetMessageIdByMapiProperty();

                        if (string.IsNullOrEmpty(_cachedMessageId)) {
                            _cachedMessageId = (GetMessageIdByHeader("Message-ID:") ?? GetMessageIdByForcingConnectionToExchangeServer(attemptMaxCounter));
                            // Persisting the value lets a later wrapper of the same item stop at
                            // the first, cheapest step; SetCustomProperty also saves the item
                            // unless it is external.
                            if (!string.IsNullOrEmpty(_cachedMessageId))
                                SetCustomProperty("MessageId", _cachedMessageId, OlUserPropertyType.olText);
                        }
                    }
                }
            }
            return _cachedMessageId;
        }

        /// <summary>
        /// Base items never report voting responses; derived types may override.
        /// </summary>
        public virtual bool HasVotingResponse() {
            return false;
        }


        /// <summary>
        /// Order: first token of the "References:" header, first token of a MAPI field, the
        /// NdConversationId user property, then the message id. The messageId argument is used only
        /// in that last step; when it is empty the id is fetched with a single forced-reload
        /// attempt. Exceptions are logged and the cached value, possibly empty, is returned.
        /// </summary>
        public virtual string GetConversationId(string messageId = "") {
            if (string.IsNullOrEmpty(_cachedConversationId)) {
                try {
                    var conversationId = GetConversationIdByHeaders();
                    if (string.IsNullOrEmpty(conversationId)) {
                        conversationId = GetConversationIdByMapiProperty();
                        if (string.IsNullOrEmpty(conversationId)) {
                            conversationId = GetNdConversationId();
                            if (string.IsNullOrEmpty(conversationId)) {
                                conversationId = GetConversationIdAsMessageId(messageId);
                            }
                        }
                    }
                    SaveInMemoryConversationId(conversationId);
                }
                catch (Exception ex) {
                    _exceptionLogger.Log(ex);
                }
            }
            return _cachedConversationId;
        }

        /// <summary>
        /// Names are gathered from the 1-based COM collection; empty names, including those of
        /// attachments filtered out as hidden, are skipped. An exception logs and returns the names
        /// collected up to that point.
        /// </summary>
        public virtual string[] GetAttachmentNames(bool onlyVisibleAttachments = false, bool defaultVisibilityValue = true) {
            var attachmentNames = new List<string>();
            try {
                if (Attachments != null) {
                    var attachmentsCount = Attachments.Count;
                    if (attachmentsCount > 0)
                        for (var i = 1; i <= attachmentsCount; i++) {
                            var attachment = GetAttachmentName(Attachments[i], onlyVisibleAttachments, defaultVisibilityValue);
                            if (!string.IsNullOrEmpty(attachment))
                                attachmentNames.Add(attachment);
                        }
                }
            }
            catch (Exception ex) {
                _exceptionLogger.Log(ex);
            }
            return attachmentNames.ToArray();
        }

        /// <summary>
        /// Needs both a non-empty EntryId and the Sent flag; any COM failure reading them yields
        /// false.
        /// </summary>
        public bool CheckIfItemIsSent() {
            var messageWasSent = false;
            try {
                messageWasSent = !string.IsNullOrEmpty(EntryId) && Sent;
            } catch (Exception ex) {
                _exceptionLogger.Log(ex);
            }
            return messageWasSent;
        }

        public virtual bool IsModificationResolutionItem() {
            return false;
        }

        /// <summary>
        /// Opens both the message and the target folder through the Redemption session by id and
        /// moves the message. Nothing is caught here, so a missing EntryId or bad folder id throws
        /// to the caller.
        /// </summary>
        public void Move(string folderEntryId) {
            Redemption.RDOSession session = OutlookApplication.GetCurrentOutlookRdoSession();
            Redemption.RDOMail rdoSentItem = session.GetMessageFromID(EntryId);
            Redemption.RDOFolder rdoSaveSentMessageFolder = session.GetFolderFromID(folderEntryId);
            rdoSentItem.Move(rdoSaveSentMessageFolder);
        }

        /// <summary>
        /// Returns false only when an exception is caught, and true without doing anything for
        /// vault shortcut items. A non-null value creates the property if needed and writes it only
        /// when it differs or overrideExistingValue is set; a null value deletes the property. The
        /// item is saved only when saveItem is set, something changed, and the item is not
        /// external.
        /// </summary>
        public bool SetCustomProperty(string name, object value, OlUserPropertyType type, bool saveItem = true, bool overrideExistingValue = false) {
            var result = true;

            if (CanChangeUserProperties()) {
                var comObjects = new List<object>();

                try {
                    var userProperties = UserProperties;
                    if (userProperties != null) {
                        var customProperty = userProperties.Find(name);
                        var isValueChanged = false;

                        if (value != null) {
                            if (customProperty == null) {
                                // The third argument keeps the property off the folder's field
                                // list; new properties then have their print flag bit cleared.
                                customProperty = userProperties.Add(name, type, false);
                                DisablePrint(customProperty);
                            }

                            // Example: stored "abc", value "abc", override false gives no write
                            // and no save; with override true the same value is written again and
                            // the item is saved.
                            isValueChanged = !customProperty.Value.Equals(value) | overrideExistingValue;

                            if (isValueChanged)
                                customProperty.Value = value;
                        }
                        else {
                            // Null means delete; it counts as a change only if the property
                            // existed, so SetFilingIndicator(false) on an unfiled item neither
                            // writes nor saves.
                            var isCustomPropertyExists = customProperty != null;

                            customProperty?.Delete();
                            isValueChanged = isCustomPropertyExists | overrideExistingValue;
                        }

                        // Both COM references are handed to the finally block for release, whether
                        // or not saving follows.
                        comObjects.Add(customProperty);
                        comObjects.Add(userProperties);

                        // External items are never saved here; DiscardExternalItemChanges closes
                        // them without saving instead.
                        if (saveItem & isValueChanged &&
                            !IsExternalItem()) {
                            SaveOutlookItem();
                        }
                    }
                }
                catch (Exception ex) {
                    _exceptionLogger.Log(ex);
                    result = false;
                }
                finally {
                    ReleaseManager.DischargeComObjects(comObjects);
                }
            }
            return result;
        }

        /// <summary>
        /// An unsaved item has no EntryId to open, so its in-memory Body is used; saved items are
        /// reread through Redemption, giving an empty string if that fails.
        /// </summary>
        public string GetMessageBody() {
            var messageBody = string.Empty;

            if (IsNewItem()) {
                messageBody = Body;
            } else {
                messageBody = TryGetMessageBodyByRedemption(EntryId);
            }

            return messageBody;
        }

        /// <summary>
        /// Returns the value's ToString, or an empty string when the collection or property is
        /// missing or an exception is caught; both COM objects fetched here are released before
        /// returning.
        /// </summary>
        public string GetCustomProperty(string propertyName) {
            var result = string.Empty;
            UserProperties userProperties = null;
            UserProperty customProperty = null;
            try {
                userProperties = UserProperties;
                customProperty = userProperties?.Find(propertyName);
                if (customProperty != null) {
                    result = customProperty.Value.ToString();
                }
            }
            catch (Exception ex) {
                _exceptionLogger.Log(ex);
            }
            finally {
                if (customProperty != null) {
                    Marshal.ReleaseComObject(customProperty);
                }
                if (userProperties != null) {
                    Marshal.ReleaseComObject(userProperties);
                }
            }

            return result;
        }

        /// <summary>
        /// True is stored as a yes/no property, while false passes null and deletes it, so "not
        /// filed" is the absence of the property.
        /// </summary>
        public void SetFilingIndicator(bool visible, bool saveItem = true, bool overrideExistingValue = false) {
            SetCustomProperty("FilingIndicator", visible ? true : (bool?) null, OlUserPropertyType.olYesNo, saveItem, overrideExistingValue);
        }

        /// <summary>
        /// Returns SetCustomProperty's result; an empty value is stored as empty text, not deleted,
        /// because only null deletes.
        /// </summary>
        public bool SetSendAndFileIdentifier(string value, bool saveItem) {
            return SetCustomProperty("LorsaZaIdentifier", value, OlUserPropertyType.olText, saveItem);
        }

        public string GetSendAndFileIdentifier() {
            return GetCustomProperty("LorsaZaIdentifier");
        }

        public void SetNdConversationId(string conversationId, bool saveItem) {
            SetCustomProperty("NdConversationId", conversationId, OlUserPropertyType.olText, saveItem);
        }

        public string GetNdConversationId() {
            return GetCustomProperty("NdConversationId");
        }

        /// <summary>
        /// The body counts toward the item state only after sending, unless
        /// GetMessageBodyForItemState is told to ignore this check.
        /// </summary>
        public bool CanMessageBodyBeUsed() {
            return Sent;
        }

        /// <summary>
        /// Adds or removes the hashed cabinet first, then changes the global indicator only on a
        /// transition: after adding, when exactly one cabinet is stored; after removing, when none
        /// remain. Example: filed to A and B, removing A leaves one cabinet and the indicator stays
        /// set.
        /// </summary>
        public void UpdateFilingInformation(bool setGlobalFilingIndicator, string cabinetId, bool overrideExistingValue = false) {
            UpdateFiledCabinets(setGlobalFilingIndicator, cabinetId);

            if (IsGlobalFilingIndicatorRequireUpdate(setGlobalFilingIndicator)) {
                SetFilingIndicator(setGlobalFilingIndicator, overrideExistingValue: overrideExistingValue);
            }
        }

        /// <summary>
        /// The stored property must hold GUID text, otherwise the Guid constructor throws a
        /// FormatException to the caller.
        /// </summary>
        public Guid GetOutlookItemDataId(bool addCustomProperty = false, bool saveCustomProperty = false) {
            UpdateOutlookItemDataId(addCustomProperty, saveCustomProperty);
            return new Guid(_outlookItemDataId);
        }

        /// <summary>
        /// Runs only while the field is null, so the flags matter only on the first call per
        /// instance. A missing property produces a new GUID, which is written to the item only for
        /// sent items or when addCustomProperty is set; saveCustomProperty controls whether the
        /// item is also saved.
        /// </summary>
        public void UpdateOutlookItemDataId(bool addCustomProperty = false, bool saveCustomProperty = false) {
            if (_outlookItemDataId == null) {
                _outlookItemDataId = GetCustomProperty("NdOutlookItemDataId");

                if (string.IsNullOrEmpty(_outlookItemDataId)) {
                    _outlookItemDataId = Guid.NewGuid().ToString();

                    if (Sent | addCustomProperty) {
                        SetOutlookItemDataId(saveCustomProperty);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null unless the current account is connected to Exchange; a missing parent
        /// folder passes a null store id to the service.
        /// </summary>
        public string GetCurrentOutlookAccountEmailAddress() {
            string emailAddress = null;
            if (IsOutlookConnectedToExchange()) {
                emailAddress = _outlookApplicationService.GetOutlookAccountEmailAddress(ParentFolder?.StoreID);
            }
            return emailAddress;
        }

        #endregion

        #region Filing_Info_Methods
        /// <summary>
        /// Dispatches on the flag: true adds the cabinet and false removes it, each persisting only
        /// when the stored list changes.
        /// </summary>
        public void UpdateFiledCabinets(bool setGlobalFilingIndicator, string cabinetId) {
            if (setGlobalFilingIndicator) {
                AddFiledCabinets(cabinetId);
            } else {
                RemoveFiledCabinet(cabinetId);
            }
        }

        /// <summary>
        /// With update false the ids are raw and are hashed here; with update true they are already
        /// hashes from GetFiledCabinets. Example: hashes h1 and h2 are stored as "h1|h2"; an empty
        /// list stores an empty string instead of deleting the property.
        /// </summary>
        public void SetFilingCabinets(List<string> cabinetIds, bool saveItem = true, bool update = false) {
            var hashedCabinetIds = update ? cabinetIds : _securityProvider
                .GetSha512HashCollection(cabinetIds).ToList();

            var cabinetsUpdateValue = string.Join("|", hashedCabinetIds);
            SetCustomProperty("GFICollection", cabinetsUpdateValue, OlUserPropertyType.olText, saveItem);
        }

        /// <summary>
        /// Works on hashes, so the raw cabinet id never reaches the item; an already present hash
        /// causes no write and no save.
        /// </summary>
        public void AddFiledCabinets(string cabinetId) {
            var filedCabinets = GetFiledCabinets();
            var hashedCabinetId = _securityProvider.GetSha512Hash(cabinetId);

            if (!filedCabinets.Contains(hashedCabinetId)) {
                filedCabinets.Add(hashedCabinetId);
                SetFilingCabinets(filedCabinets, update: true);
            }
        }

        /// <summary>
        /// First removes stored hashes that are not among the user's cabinets, saving the item if
        /// any were removed, then checks whether the requested cabinet's hash remains. A null or
        /// empty user list skips the pruning.
        /// </summary>
        public bool IsFiledToAccessibleCabinet(string cabinetId, List<string> userCabinetList) {
            CheckAndUpdateCabinetAccessList(userCabinetList);
            var fileCabinets = GetFiledCabinets();
            return fileCabinets.Any(x => x == _securityProvider.GetSha512Hash(cabinetId));
        }

        /// <summary>
        /// Deletes the filing indicator, blanks the send-and-file identifier and empties the
        /// cabinet list; by default nothing is saved.
        /// </summary>
        public void ResetUserProperties(bool saveItem = false) {
            SetFilingIndicator(false, saveItem);
            SetSendAndFileIdentifier(string.Empty, saveItem);
            RemoveAllFiledCabinets(saveItem);
        }

        /// <summary>
        /// Writes back only when the hash was actually stored, so removing an unknown cabinet
        /// leaves the item untouched.
        /// </summary>
        public void RemoveFiledCabinet(string cabinetId) {
            var filedCabinets = GetFiledCabinets();
            var hashedCabinetId = _securityProvider.GetSha512Hash(cabinetId);

            if (filedCabinets.Contains(hashedCabinetId)) {
                filedCabinets.Remove(hashedCabinetId);
                SetFilingCabinets(filedCabinets, update: true);
            }
        }
        #endregion

        #region Paring_Methods

        /// <summary>
        /// An EntryId exists only once the item has been saved into a store.
        /// </summary>
        public bool IsNewItem() {
            return string.IsNullOrEmpty(EntryId);
        }

        public bool IsNewOrDraft() {
            return IsNewItem() || !Sent;
        }

        /// <summary>
        /// Unsaved, unsent and already carrying a conversation index; IsForwardedMeeting combines
        /// this with the meeting request class.
        /// </summary>
        public bool IsNewResponseItem() {
            return IsNewItem() && !string.IsNullOrEmpty(ConversationIndex) && !Sent;
        }

        /// <summary>
        /// Both checks must pass: the transport header property is empty or missing, and SentDate
        /// is under 20 seconds old.
        /// </summary>
        public bool IsRecentlySentItem() {
            return IsSentItem() && IsItemSentRecently();
        }

        /// <summary>
        /// Meeting response classes always qualify; an appointment qualifies only while
        /// IsItemStateChanged is false, which includes having no saved state at all.
        /// </summary>
        public bool IsMeetingResponseOrAppointmentThatBehavesAsMeetingResponse() {
            return IsMeetingResponse() ||
                   (MessageClass.Equals("IPM.Appointment", StringComparison.InvariantCultureIgnoreCase) &&
                    !IsItemStateChanged());
        }

        public bool IsMeetingRequest() {
            return MessageClass.Equals("IPM.Schedule.Meeting.Request", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Exact, case-sensitive match, unlike the other message class checks that ignore case.
        /// </summary>
        public bool IsMeetingResponse() {
            return MeetingsResponsesMailClasses.Contains(MessageClass);
        }

        #endregion

        /// <summary>
        /// Runs when forced or when IsUpdatingStateNeeded allows it; the snapshot always includes
        /// the body. With overrideExistingData false, the saved record is loaded first and replaced
        /// only when none exists or when an inspector record meets a selection-change instance. The
        /// record carries the inspector flag and a UTC timestamp. Exceptions are logged, not
        /// rethrown, because this runs as a timer callback and as fire-and-forget work after saves.
        /// </summary>
        public async Task UpdateState(bool doForceUpdate = false, bool overrideExistingData = true) {
            try {
                if (doForceUpdate || IsUpdatingStateNeeded()) {
                    var id = GetOutlookItemDataId();
                    var currentItemState = GetItemState(true);

                    var shouldItemStateBeUpdated = false;

                    if (!overrideExistingData) {
                        var outlookItemState = Task.Run(async () => {
                            return await GetSavedItemStateAsync();
                        }).Result;

                        shouldItemStateBeUpdated = ShouldItemStateBeUpdated(outlookItemState);
                    }

                    if (overrideExistingData | shouldItemStateBeUpdated) {
                        await _outlookItemsStateService.AddOrUpdateOutlookItemStateAsync(new OutlookItemState
                        {
                            Id = id,
                            State = currentItemState,
                            IsInspectorItem = _isInitializedFromInspector,
                            TimeStampUtc = DateTime.UtcNow
                        });
                    }
                }
            }
            catch (Exception ex) {
                _exceptionLogger.Log(ex);
            }
        }

        /// <summary>
        /// Returns the raw ids, in input order, of the given cabinets whose hashes are stored on
        /// the item; an exception logs and returns the matches found so far.
        /// </summary>
        public List<string> GetCabinetsFromCustomProperty(List<Cabinet> cabinets) {
            var accessibleCabinetIds = new List<string>();
            try {
                var filedCabinets = GetFiledCabinets();

                foreach (var cabinet in cabinets) {
                    var cabinetId = _securityProvider.GetSha512Hash(cabinet.Id);
                    if (filedCabinets.Contains(cabinetId)) {
                        accessibleCabinetIds.Add(cabinet.Id);
                    }
                }
            } catch (Exception ex) {
                _exceptionLogger.Log(ex);
            }
            return accessibleCabinetIds;
        }

        /// <summary>
        /// Only olNormal sensitivity maps to Public; personal, private and confidential all map to
        /// Private.
        /// </summary>
        public FileAccess DefineFileAccess() {
            return ((Sensitivity == OlSensitivity.olNormal) ? FileAccess.Public : FileAccess.Private);
        }

        /// <summary>
        /// Index 1 is removed repeatedly because each removal shifts the 1-based collection; the
        /// loop ends when Count reaches zero. Vault shortcut items are skipped entirely, including
        /// the save.
        /// </summary>
        public void ClearCustomProperties(bool saveItem = false) {
            if (CanChangeUserProperties()) {
                if (UserProperties != null) {
                    while (UserProperties.Count != 0) {
                        UserProperties.Remove(1);
                    }
                }

                if (saveItem) {
                    SaveOutlookItem();
                }
            }
        }

        /// <summary>
        /// An unsent item that already carries a MessageId has properties that belong to another
        /// item; they are cleared and saved, and the marker set afterwards makes GetMessageId
        /// ignore any later MessageId property.
        /// </summary>
        public void ClearCustomPropertiesForResentItemAndMarkIt() {
            if (IsItemPropertiesNeedClearing()) {
                ClearCustomProperties(true);
                SetCustomProperty("ItemCreatedFromTemplate", bool.TrueString, OlUserPropertyType.olText);
            }
        }

        /// <summary>
        /// Case-sensitive match against a fixed set of prefixes, each including its trailing space;
        /// for example "Fw: x" or "FW:x" do not match.
        /// </summary>
        public bool IsForward() {
            return Subject.StartsWith("FW: ") ||
                   Subject.StartsWith("RV: ") ||
                   Subject.StartsWith("Doorst: ") ||
                   Subject.StartsWith("WG: ") ||
                   Subject.StartsWith("I: ") ||
                   Subject.StartsWith("PD: ");
        }

        /// <summary>
        /// The first call only records the baseline and returns false; later calls return true when
        /// the snapshot differs and adopt the new snapshot, so each change is reported once.
        /// </summary>
        public bool IsTrackingValueChanged() {
            var isTrackingValueChange = false;

            if (IsInitialStateGettingForAutoRefresh()) {
                _automaticRefreshState = GetAutoRefreshState();
            } else {
                var newState = GetAutoRefreshState();

                isTrackingValueChange = _automaticRefreshState != newState;
                if (isTrackingValueChange) {
                    _automaticRefreshState = newState;
                }
            }
            return isTrackingValueChange;
        }

        public void InvokePropertyChangedEvent() {
            PropertyChanged?.Invoke();
        }

        /// <summary>
        /// The id comes from GetOutlookItemDataId without persisting anything; failures are logged
        /// so closing can continue.
        /// </summary>
        public void RemoveItemStateDataFromDataBase(bool doRemovalImmediately = true) {
            try {
                var id = GetOutlookItemDataId();
                _outlookItemsStateService.RemoveOutlookItemState(id, doRemovalImmediately);
            } catch (Exception ex) {
                _exceptionLogger.Log(ex);
            }
        }

        /// <summary>
        /// Handlers are detached before the Outlook object is released; either failure is logged
        /// instead of thrown.
        /// </summary>
        public void Dispose() {
            try {
                UnsubscribeEvents();
                ReleaseOutlookItem();
            } catch (Exception ex) {
                _exceptionLogger.Log(ex);
            }
        }

        /// <summary>
        /// Derived types own the concrete Outlook object: attaching it, deleting it, saving,
        /// closing and releasing it.
        /// </summary>
        public abstract void SetOutlookObject(object item);

        public abstract void Delete();

        public abstract bool IsInConflictState();

        public abstract Inspector GetInspector();

        protected abstract void ReleaseOutlookItem();

        protected abstract void SaveOutlookItem();

        protected abstract void Close(OlInspectorClose closeAction);

        #region Protected
        /// <summary>
        /// JSON array of subject, To list, CC list and all attachment names; the body is excluded.
        /// Because strings are compared, reordered recipients also count as a change.
        /// </summary>
        protected virtual string GetAutoRefreshState() {
            var recipients = RecipientsEmailAddresses;
            var hashingData = new object[] {
                this.Subject,
                recipients.Item1,
                recipients.Item2,
                GetAttachmentNames()
            };

            var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            return serializer.Serialize(hashingData);
        }

        /// <summary>
        /// Adds location and body, and keeps only attachments not flagged hidden. The flag is
        /// passed on as the body check override; when false, an unsent item contributes an empty
        /// body. Both calls in this code pass true.
        /// </summary>
        protected virtual string GetItemState(bool ignoreConversationIdCheck = false) {
            var messageBody = GetMessageBodyForItemState(ignoreConversationIdCheck);
            var recipients = RecipientsEmailAddresses;
            var hashingData = new object[] {
                this.Subject,
                this.Location,
                messageBody,
                recipients.Item1,
                recipients.Item2,
                GetAttachmentNames(true)
            };

            var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            var state = serializer.Serialize(hashingData);

            return state;
        }

        /// <summary>
        /// Virtual so derived types can detach their own Outlook event handlers; this base only
        /// clears the PropertyChanged handlers.
        /// </summary>
        protected virtual void UnsubscribeEvents() {
            PropertyChanged = null;
        }
        #endregion

        #region Event_Handlers

        /// <summary>
        /// The cancel flag is never changed, so the reply always proceeds.
        /// </summary>
        protected void OnReplyReplyAll(object response, ref bool cancel) {
            OnNewResponseCreation(response, false);
        }

        /// <summary>
        /// The cancel flag is never changed, so the forward always proceeds.
        /// </summary>
        protected void OnForward(object response, ref bool cancel) {
            OnNewResponseCreation(response, true);
        }

        /// <summary>
        /// Acts only when the response wraps to an unsaved item. A forward loses all user
        /// properties so no filing data or ids are inherited; a reply gets this item's conversation
        /// id in NdConversationId, without saving. Errors are logged so the reply or forward still
        /// opens.
        /// </summary>
        protected void OnNewResponseCreation(object response, bool isForward) {
            try {
                var outlookItem = _outlookItemCreationService.CreateInstance(response);

                if (outlookItem != null && outlookItem.IsNewItem()) {
                    if (isForward) {
                        outlookItem.ClearCustomProperties();
                    } else {
                        var conversationId = GetConversationId();
                        if (!string.IsNullOrEmpty(conversationId))
                            outlookItem.SetNdConversationId(conversationId, false);
                    }
                }
            }
            catch (Exception ex) {
                _exceptionLogger.Log(ex);
            }
        }
        #endregion

        #region Old_Methods_To_Be_Refactored
        /// <summary>
        /// Reads a binary MAPI property, converts it to a hex string and resolves it to an address
        /// entry through the session. COM errors are logged only when connected to Exchange; null
        /// is returned on any failure.
        /// </summary>
        protected AddressEntry GetSenderUsingEntryId() {
            AddressEntry usingEntryId = null;
            try {
                var addressEntryHexadecimal = PropertyAccessor.BinaryToString(PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x00410102"));
                usingEntryId = Session.GetAddressEntryFromID(addressEntryHexadecimal);
            }
            catch (COMException ex) {
                if (IsOutlookConnectedToExchange())
                    _exceptionLogger.Log(ex);
            }
            catch (Exception ex) {
                _exceptionLogger.Log(ex);
            }
            return usingEntryId;
        }

        /// <summary>
        /// Message has an ID only of it are sent.
        /// </summary>
        /// <returns></returns>
        protected bool IsItemSavedAndSent() {
            return !IsNewItem() && Sent;
        }

        /// <summary>
        /// Sent yet without an EntryId; such items are not saved by SetCustomProperty and are
        /// discarded on close.
        /// </summary>
        protected bool IsExternalItem() {
            return IsNewItem() && Sent;
        }

        /// <summary>
        /// Closes item in a way that changes will not be saved.
        /// </summary>
        protected void DiscardExternalItemChanges() {
            // Only external items are closed here, and their changes are discarded.
            if (IsExternalItem()) {
                Close(OlInspectorClose.olDiscard);
            }
        }

        /// <summary>
        /// Returns true only when a saved snapshot exists and differs from the current one; no
        /// saved state or an exception gives false. The async lookup is run on the thread pool and
        /// waited on synchronously.
        /// </summary>
        protected bool IsItemStateChanged() {
            var stateNotChanged = false;
            try {
                var savedItemState = System.Threading.Tasks.Task.Run(async () => {
                    return await GetSavedItemStateAsync();
                }).Result?.State;

                if (!string.IsNullOrEmpty(savedItemState)) {
                    var currentItemState = GetItemState(true);
                    stateNotChanged = savedItemState != currentItemState;
                }
            } catch (Exception ex) {
                _exceptionLogger.Log(ex);
            }
            return stateNotChanged;
        }

        protected void ReleaseComObject(object outlookItem) {
            try {
                if (outlookItem != null) {
                    Marshal.ReleaseComObject(outlookItem);
                    outlookItem = null;
                }
            } catch (Exception ex) {
                _exceptionLogger.Log(ex);
            }
        }

        /// <summary>
        /// Only records the event; OnItemSave reads the flag on the next save.
        /// </summary>
        protected void OnBeforeAttachmentAdd(Attachment attachment, ref bool cancel) {
            _isAttachmentJustAdded = true;
        }

        /// <summary>
        /// When allowed, the data id is persisted and the item saved, then unsent items get a
        /// forced state update on the thread pool, delayed one second for new items. That work is
        /// not awaited. When the save is skipped, the attachment flag is reset so the next save
        /// proceeds normally.
        /// </summary>
        protected void OnItemSave(ref bool cancel) {
            if (IsItemSaveShouldBePerformed()) {
                UpdateOutlookItemDataId(true, true);

                if (!Sent) {
                    Task.Run(async () => {
                        await DelayUpdatingItemState();
                        await UpdateState(true);
                    });
                }
            }
            else {
                _isAttachmentJustAdded = false;
            }
        }

        /// <summary>
        /// Sent items never keep edits: external ones are closed with their changes discarded.
        /// </summary>
        protected void OnSentItemClose(ref bool cancel) {
            DiscardExternalItemChanges();
        }

        /// <summary>
        /// Unsent items prompt for save only when their snapshot changed; otherwise the saved state
        /// is dropped and changes are discarded.
        /// </summary>
        protected void OnNotSentItemClose(ref bool cancel) {
            DetectChangesAndClose();
        }

        /// <summary>
        /// Moves cabinet ids stored under FiledCabinets into the hashed GFICollection format.
        /// </summary>
        protected void InitializeCustomPropertiesData() {
            ResetFiledCabinets();
        }
        #endregion

        #region Private
        /// <summary>
        /// Resolves the id without persisting it, so an item with no stored id gets a fresh GUID
        /// and usually finds no record.
        /// </summary>
        private async Task<OutlookItemState> GetSavedItemStateAsync() {
            var id = GetOutlookItemDataId();
            return await _outlookItemsStateService.GetItemStateAsync(id);
        }

        /// <summary>
        /// The saved state is removed before discarding so no stale record survives the close; the
        /// prompt path keeps it for the next comparison.
        /// </summary>
        private void DetectChangesAndClose() {
            try {
                var closeAction = IsItemStateChanged() ? OlInspectorClose.olPromptForSave : OlInspectorClose.olDiscard;

                if (closeAction == OlInspectorClose.olDiscard) {
                    RemoveItemStateDataFromDataBase();
                }

                Close(closeAction);
            }
            catch (COMException) {
                // "Cannot get the IDispatch ID of the property _Close" exception is expected after sending item.
            }
            catch (Exception ex) {
                _exceptionLogger.Log(ex);
            }
        }

        /// <summary>
        /// True for unsent items not opened from an inspector; for inspector items only the
        /// appointment, OLE class or forwarded meeting cases qualify.
        /// </summary>
        private bool IsItemStateSavingIntoCustomPropertyNeeded() {
            return !Sent && (!_isInitializedFromInspector || IsExistingMeetingOrAppointmentMessageClass() || IsForwardedMeeting());
        }

        private bool IsForwardedMeeting() {
            return (IsMeetingRequest() && IsNewResponseItem());
        }

        private bool IsExistingAppointmentItem() {
            return IsExistingMeetingOrAppointmentMessageClass() && !IsNewItem();
        }

        /// <summary>
        /// Guarded so an empty id is never written to the item.
        /// </summary>
        private void SetOutlookItemDataId(bool saveItem = false) {
            if (!string.IsNullOrEmpty(_outlookItemDataId)) {
                SetCustomProperty("NdOutlookItemDataId", _outlookItemDataId, OlUserPropertyType.olText, saveItem);
            }
        }

        /// <summary>
        /// Returns null for unsaved items or when Redemption fails, letting callers fall back.
        /// </summary>
        private string GetCurrentOutlookAccountEmailAddressByRedemption() {
            string emailAddress = null;
            try {
                if (!string.IsNullOrEmpty(EntryId)) {
                    var session = OutlookApplication.GetCurrentOutlookRdoSession();
                    emailAddress = session.GetMessageFromID(EntryId)?.Account?.Name;
                }
            } catch (Exception ex) {
                _exceptionLogger.Log(ex);
            }
            return emailAddress;
        }

        /// <summary>
        /// Scans header lines for a case-insensitive prefix and takes the text after the first
        /// colon. When that is empty, the second space-separated token of the next line is used.
        /// Example: "References:" followed by " &lt;a@b&gt; &lt;c@d&gt;" splits into "",
        /// "&lt;a@b&gt;", "&lt;c@d&gt;" and returns "&lt;a@b&gt;". Returns null when the header is
        /// absent.
        /// </summary>
        private string GetHeaderValue(string headerName) {
            var headers = GetHeaders();
            string headerValue = null;
            using (var reader = new StringReader(headers)) {
                var readLine = string.Empty;
                while (readLine != null) {
                    readLine = reader.ReadLine();

                    if (!string.IsNullOrEmpty(readLine) && readLine.StartsWith(headerName, StringComparison.OrdinalIgnoreCase)) {
                        headerValue = GetSpecificHeaderValue(readLine);

                        if (!string.IsNullOrEmpty(headerValue)) {
                            break;
                        }

                        //Try to get the value from next line
                        headerValue = HandleTwoRowsHeader(reader);
                        break;
                    }
                }
            }
            return headerValue;
        }

        /// <summary>
        /// Returns an empty string when there is no next line, the line has no space, or reading
        /// fails.
        /// </summary>
        private string HandleTwoRowsHeader(StringReader reader) {
            var headerNextLinevalue = string.Empty;
            try {
                var headerNextLine = reader.ReadLine()?.Split(' ');
                if (headerNextLine != null && headerNextLine.Length > 1) {
                    headerNextLinevalue = headerNextLine[1].Trim();
                }
            } catch (Exception ex) {
                _exceptionLogger.Log(ex);
            }
            return headerNextLinevalue;
        }
        /// <summary>
        /// Gets MessageId from both internal and Outside of exchange items.
        /// Optimized for performance.
        /// </summary>
        /// <returns></returns>
        private string GetMessageIdByHeader(string headerName) {
            // Unlike GetHeaderValue, a continuation line is used whole after trimming, so " <x@y>"
            // yields "<x@y>". An empty continuation leaves the empty value from the header line.
            var headers = GetHeaders();
            string messageId = null;
            using (var reader = new StringReader(headers)) {
                var readLine = string.Empty;
                while (readLine != null) {
                    readLine = reader.ReadLine();

                    if (!string.IsNullOrEmpty(readLine) && readLine.StartsWith(headerName, StringComparison.OrdinalIgnoreCase)) {
                        messageId = GetSpecificHeaderValue(readLine);

                        if (!string.IsNullOrEmpty(messageId)) {
                            break;
                        }

                        //Try to get MessageID from next line
                        var nextLine = reader.ReadLine();
                        if (string.IsNullOrEmpty(nextLine)) {
                            break;
                        }

                        messageId = nextLine.Trim();
                        break;
                    }
                }
            }
            return messageId;
        }

        private string GetMessageIdByCustomProperty() {
            return GetCustomProperty("MessageId");
        }

        /// <summary>
        /// Any failure, including a missing field whose ToString throws, yields an empty string so
        /// GetMessageId moves on.
        /// </summary>
        private string GetMessageIdByMapiProperty() {
            string messageId = string.Empty;
            try {
                var session = OutlookApplication.GetCurrentOutlookRdoSession();
                var rdoSentItem = session.GetMessageFromID(EntryId);

                messageId = (rdoSentItem.Fields["0x1035001F"]).ToString();
            } catch (Exception) {
                //It's oke, we have more ways to Get MessageId
            }
            return messageId;
        }

        /// <summary>
        /// Uses Redemption only when the Outlook object model exposes no recipients collection.
        /// </summary>
        private (List<string> senders, List<string> receivers) GetRecipientsEmailAddresses() {
            if (Recipients == null) {
                return GetRecipientsByRedemption();
            }
            return GetRecipients();
        }

        /// <summary>
        /// Hidden attachments yield an empty name, which GetAttachmentNames drops; a null
        /// attachment yields null.
        /// </summary>
        private string GetAttachmentName(Attachment attachment, bool onlyVisibleAttachments = false,
            bool defaultVisibilityValue = true) {
            var name = string.Empty;
            if (onlyVisibleAttachments) {
                if (IsAttachmentHidden(attachment, defaultVisibilityValue)) return name;
            }

            name = attachment != null ? attachment.DisplayName : null;

            return name;
        }

        /// <summary>
        /// When the flag can't be read, the default is returned as the hidden state, so with the
        /// default true such attachments are left out of visible-only lists.
        /// </summary>
        private bool IsAttachmentHidden(Attachment attachment, bool defaultVisibilityValue = true) {
            var isAttachmentHidden = defaultVisibilityValue;
            try {
                isAttachmentHidden = (bool)attachment.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x7FFE000B");
            } catch (Exception) {
                //it's ok if we can't determine attachment's visibility
            }

            return isAttachmentHidden;
        }

        /// <summary>
        /// Returns an empty string when the headers property can't be read, so header scans find
        /// nothing.
        /// </summary>
        private string GetHeaders() {
            var headers = string.Empty;
            try {
                headers = (string)PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x007D001E");
            } catch (Exception ex) {
                _exceptionLogger.Log(ex);
            }
            return headers;
        }

        /// <summary>
        /// Splits at the first colon only, so "Message-ID: &lt;a:b@c&gt;" keeps "&lt;a:b@c&gt;"
        /// intact.
        /// </summary>
        private string GetSpecificHeaderValue(string line) {
            string headerValue = null;
            var splittedHeader = line.Split(new[] { ':' }, 2);
            if (splittedHeader.Length == 2) {
                headerValue = splittedHeader[1].Trim();
            }

            return headerValue;
        }

        /// <summary>
        /// Uses the property-based address when it contains "@". Otherwise: for Exchange senders
        /// the primary SMTP address of an Exchange user or remote user; for unsent items the
        /// sending account's SMTP address; for sent ones the raw sender address. COM errors are
        /// logged only when connected to Exchange; the result is never null.
        /// </summary>
        private string GetSenderEmailAddress() {
            string senderAddress = string.Empty;

            try {
                senderAddress = GetSenderEmailAddressByProperty();

                if (!IsEmailAddressInCorrectFormat(senderAddress)) {
                    if (SenderEmailType == "EX") {
                        if (IsOutlookConnectedToExchange() && Sender != null) {
                            if (Sender.AddressEntryUserType == OlAddressEntryUserType.olExchangeUserAddressEntry ||
                                Sender.AddressEntryUserType == OlAddressEntryUserType.olExchangeRemoteUserAddressEntry) {
                                var senderUser = Sender.GetExchangeUser();
                                if (senderUser != null)
                                    senderAddress = senderUser.PrimarySmtpAddress;
                            }
                        }
                    }
                    else if (!Sent) {
                        senderAddress = SendUsingAccount?.SmtpAddress;
                    }
                    else {
                        senderAddress = SenderEmailAddress;
                    }
                }
            } catch (COMException ex) {
                if (IsOutlookConnectedToExchange()) {
                    _exceptionLogger.Log(ex);
                }
            } catch (Exception ex) {
                _exceptionLogger.Log(ex);
            }

            return senderAddress ?? string.Empty;
        }

        /// <summary>
        /// Redemption first; the address entry property is read only when that fails, the account
        /// is on Exchange and a sender exists.
        /// </summary>
        private string GetSenderEmailAddressByProperty() {
            string senderAddress = string.Empty;
            try {
                senderAddress = GetSenderEmailAddressByPropertyByRedemption();
                if (string.IsNullOrEmpty(senderAddress) && IsOutlookConnectedToExchange() && Sender != null) {
                    senderAddress = Sender.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x39FE001E") as string;
                }
            } catch (Exception) {
                //Can't get sender address by the way it's ok we can get it somehow else
            }
            return senderAddress;
        }

        /// <summary>
        /// Non-Exchange senders use the stored address; Exchange senders use a named field, then
        /// the sender's SMTP address when on Exchange. Unsaved items return an empty string.
        /// </summary>
        private string GetSenderEmailAddressByPropertyByRedemption() {
            string address = string.Empty;
            Redemption.RDOMail rdoMail = null;
            try {
                if (!string.IsNullOrEmpty(EntryId)) {
                    var session = OutlookApplication.GetCurrentOutlookRdoSession();
                    rdoMail = session.GetMessageFromID(EntryId);
                }

                if (rdoMail != null) {
                    try {
                        address = rdoMail.SenderEmailType != "EX"
                            ? rdoMail.SenderEmailAddress
                            : rdoMail.Fields["0x5D01001F"]?.ToString();
                    } catch (Exception) { }

                    if (string.IsNullOrEmpty(address) && IsOutlookConnectedToExchange()) {
                        address = rdoMail.Sender?.SMTPAddress;
                    }
                }
            } catch (Exception) {
                //It's due to GetMessageFromID Redemption Method
            }

            return address ?? string.Empty;
        }

        /// <summary>
        /// A non-empty string containing "@" is the only format rule.
        /// </summary>
        private bool IsEmailAddressInCorrectFormat(string emailAddress) {
            return !string.IsNullOrEmpty(emailAddress) && emailAddress.Contains("@");
        }

        /// <summary>
        /// Resolved recipients use an address property; unresolved ones fall back to the entry's
        /// display name. To entries go into the first list and CC into the second; BCC and empty
        /// values are skipped. Unsent items are capped at 50 recipients.
        /// </summary>
        private (List<string> senders, List<string> receivers) GetRecipients() {
            var senders = new List<string>();
            var receivers = new List<string>();
            try {
                if (Recipients != null && Recipients.Count > 0) {
                    var recipientsCount = GetRecipientsMaximumCount(Recipients.Count);

                    for (var i = 0; i < recipientsCount; i++) {
                        var recipient = Recipients[i + 1];
                        var emailAddress = recipient.Resolved
                            ? recipient.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x39FE001E").ToString()
                            : recipient.AddressEntry.Name;

                        if (!string.IsNullOrEmpty(emailAddress)) {
                            switch (recipient.Type) {
                                case (int)OlMailRecipientType.olTo:
                                    senders.Add(emailAddress);
                                    break;
                                case (int)OlMailRecipientType.olCC:
                                    receivers.Add(emailAddress);
                                    break;
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                _exceptionLogger.Log(ex);
            }

            return (senders, receivers);
        }

        /// <summary>
        /// Only saved items on Exchange are read through Redemption; otherwise both lists stay
        /// empty.
        /// </summary>
        private (List<string> senders, List<string> receivers) GetRecipientsByRedemption() {
            var senders = new List<string>();
            var receivers = new List<string>();
            try {
                if (!IsNewItem() && IsOutlookConnectedToExchange()) {
                    var rdoRecipients = GetRdoRecipients();
                    if (rdoRecipients != null) {
                        var recipientsCount = GetRecipientsMaximumCount(rdoRecipients.Count);
                        for (var i = 0; i < recipientsCount; i++) {
                            var recipient = rdoRecipients[i + 1];
                            switch (recipient.Type) {
                                case (int)OlMailRecipientType.olTo:
                                    senders.Add(recipient.SMTPAddress);
                                    break;
                                case (int)OlMailRecipientType.olCC:
                                    receivers.Add(recipient.SMTPAddress);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                _exceptionLogger.Log(ex);
            }
            return (senders, receivers);
        }

        /// <summary>
        /// When the first open fails or returns no recipients, the message is opened again with the
        /// flags argument; that second call is not caught, so its errors reach the caller's catch.
        /// </summary>
        private Redemption.RDORecipients GetRdoRecipients() {
            Redemption.RDOMail rdoItem = null;
            var session = OutlookApplication.GetCurrentOutlookRdoSession();
            try {
                rdoItem = session.GetMessageFromID(EntryId);
            } catch (Exception ex) {
                _exceptionLogger.Log(ex);
            }

            if (rdoItem?.Recipients is null) {
                rdoItem = session.GetMessageFromID(EntryId, string.Empty, 528);
            }

            return rdoItem.Recipients;
        }

        /// <summary>
        /// Retries until a value appears or the attempts run out, and only when on Exchange.
        /// Failure is logged only for the default of 100 attempts, so the single attempt made
        /// through GetConversationIdAsMessageId stays silent.
        /// </summary>
        private string GetMessageIdByForcingConnectionToExchangeServer(int attemptMaxCounter) {
            var messageId = string.Empty;
            var attemptCounter = attemptMaxCounter;
            if (IsOutlookConnectedToExchange()) {
                for (; string.IsNullOrEmpty(messageId) && attemptCounter > 0; attemptCounter--) {
                    messageId = TryGetMessageIdByRedemption();
                }

                if (string.IsNullOrEmpty(messageId) && attemptCounter == 0 && attemptMaxCounter == 100) {
                    _exceptionLogger.Log(new Exception("Couldn't get message id by Redemption"));
                }
            }
            return messageId;
        }

        /// <summary>
        /// Cached connected (full, drizzle or headers) and online modes count as connected;
        /// offline, disconnected and other modes do not.
        /// </summary>
        private bool IsOutlookConnectedToExchange() {
            var isConnectedtoExchange = false;
            var exchangeConnectionMode = GetDefaultOutlookAccountExchangeConnectionMode();

            if (exchangeConnectionMode == OlExchangeConnectionMode.olCachedConnectedFull ||
                exchangeConnectionMode == OlExchangeConnectionMode.olCachedConnectedDrizzle ||
                exchangeConnectionMode == OlExchangeConnectionMode.olCachedConnectedHeaders ||
                exchangeConnectionMode == OlExchangeConnectionMode.olOnline) {
                isConnectedtoExchange = true;
            }

            return isConnectedtoExchange;
        }

        /// <summary>
        /// With several accounts, the item's Redemption account name is used, and cached;
        /// otherwise, or when that is empty, the default store's display name is used. Accounts
        /// match by case-insensitive display name. No match or an error leaves the
        /// cached-connected-full default, which IsOutlookConnectedToExchange treats as connected.
        /// </summary>
        private OlExchangeConnectionMode GetDefaultOutlookAccountExchangeConnectionMode() {
            var connectionMode = OlExchangeConnectionMode.olCachedConnectedFull;

            try {
                var currentAccountDisplayName = string.Empty;
                var accounts = Session?.Accounts;
                if (accounts != null) {
                    if (accounts.Count > 1) {
                        currentAccountDisplayName = _cachedAccountname
                            ?? (_cachedAccountname = GetCurrentOutlookAccountEmailAddressByRedemption());
                    }

                    if (string.IsNullOrEmpty(currentAccountDisplayName)) {
                        currentAccountDisplayName = Session.DefaultStore.DisplayName;
                    }

                    foreach (Account account in accounts) {
                        var accountDisplayName = account.DisplayName;

                        if (!string.IsNullOrEmpty(accountDisplayName) &&
                            accountDisplayName.Equals(currentAccountDisplayName,
                                StringComparison.OrdinalIgnoreCase)) {
                            connectionMode = account.ExchangeConnectionMode;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex) {
                _exceptionLogger.Log(ex);
            }

            return connectionMode;
        }

        /// <summary>
        /// Forces a fresh open with the flags argument; the "as string" cast gives null for
        /// non-string values, which the caller's loop retries like an empty string. COM errors are
        /// expected here and are not logged.
        /// </summary>
        private string TryGetMessageIdByRedemption() {
            var messageId = string.Empty;
            try {
                messageId = (OutlookApplication.GetCurrentOutlookRdoSession()
                    .GetMessageFromID(EntryId, string.Empty, 528)
                    .Fields["http://schemas.microsoft.com/mapi/proptag/0x1035001F"]) as string;
            } catch (COMException) {
                //COMException shows us that we can't reload Item therefore can't get MessageId
                //It occurs often it but it's oke.
            } catch (Exception ex) {
                _exceptionLogger.Log(ex);
            }
            return messageId;
        }

        /// <summary>
        /// Returns an empty string and logs when the message can't be opened by id.
        /// </summary>
        private string TryGetMessageBodyByRedemption(string entryId) {
            var messageBody = string.Empty;
            try {
                var redemptionSession = OutlookApplication.GetCurrentOutlookRdoSession();
                var rdoItem = redemptionSession.GetMessageFromID(entryId);
                messageBody = rdoItem.Body;
            } catch (Exception ex) {
                _exceptionLogger.Log(ex);
            }
            return messageBody;
        }

        /// <summary>
        /// Falls back to the sending account's SMTP address when no sender name is available.
        /// </summary>
        private string GetSenderName() {
            var senderName = string.Empty;
            try {
                if (Sender != null) {
                    senderName = Sender.Name;
                }
            } catch (COMException ex) {
                if (IsOutlookConnectedToExchange()) {
                    _exceptionLogger.Log(ex);
                }
            }
            catch (Exception ex) {
                _exceptionLogger.Log(ex);
            }

            if (string.IsNullOrEmpty(senderName)) {
                senderName = GetSmtpAddress();
            }
            return senderName;
        }

        private string GetSmtpAddress() {
            var smtpAddress = string.Empty;
            try {
                if (SendUsingAccount != null) {
                    smtpAddress = SendUsingAccount.SmtpAddress;
                }
            } catch (COMException ex) {
                if (IsOutlookConnectedToExchange()) {
                    _exceptionLogger.Log(ex);
                }
            } catch (Exception ex) {
                _exceptionLogger.Log(ex);
            }
            return smtpAddress;
        }

        /// <summary>
        /// Returns a new list each call, split on "|" with empty entries dropped; changes must be
        /// written back through SetFilingCabinets.
        /// </summary>
        private List<string> GetFiledCabinets() {
            var filedCabinets = new List<string>();
            var cabinetsPropertyValue = GetCustomProperty("GFICollection");

            if (!string.IsNullOrEmpty(cabinetsPropertyValue)) {
                filedCabinets = cabinetsPropertyValue.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            }
            return filedCabinets;
        }

        /// <summary>
        /// Writes only when something is stored, which avoids needless saves on unfiled items.
        /// </summary>
        private void RemoveAllFiledCabinets(bool saveItem = true) {
            if (GetFiledCabinets().Any()) {
                SetFilingCabinets(new List<string>(), saveItem);
            }
        }

        /// <summary>
        /// Keeps only stored hashes that match a hash of one of the user's cabinets, writing back
        /// only when at least one was removed.
        /// </summary>
        private void CheckAndUpdateCabinetAccessList(List<string> userCabinetList) {
            if (userCabinetList != null && userCabinetList.Any()) {
                var hashedUserCabinets = _securityProvider.GetSha512HashCollection(userCabinetList);
                var filedCabinets = GetFiledCabinets();
                if (filedCabinets.RemoveAll(x => !hashedUserCabinets.Contains(x)) > 0) {
                    SetFilingCabinets(filedCabinets, update: true);
                }
            }
        }

        /// <summary>
        /// The body is used for sent items or when the check is ignored; otherwise it contributes
        /// an empty string.
        /// </summary>
        private string GetMessageBodyForItemState(bool ignoreValidationCheck = false) {
            return !CanMessageBodyBeUsed() && !ignoreValidationCheck ? string.Empty : Body.Trim();
        }

        /// <summary>
        /// Legacy raw ids are hashed into the collection, then the old property is deleted through
        /// a null value.
        /// </summary>
        private void ResetFiledCabinets() {
            var oldCabinetFilingValue = GetCustomProperty("FiledCabinets");
            if (!string.IsNullOrEmpty(oldCabinetFilingValue)) {
                var cabinetIdsCollection = oldCabinetFilingValue.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries).ToList();
                SetFilingCabinets(cabinetIdsCollection);
                SetCustomProperty("FiledCabinets", null, OlUserPropertyType.olText);
            }
        }

        /// <summary>
        /// Uses late-bound IDispatch calls to read a flags value at DispID 107, clear the bit with
        /// value 4 and write it back. Failures are logged and the property stays as created.
        /// </summary>
        private void DisablePrint(UserProperty userProperty) {
            try {
                var customPropBagType = userProperty.GetType();
                var mappingPropFlagsValue = long.Parse(customPropBagType.InvokeMember("[DispID=107]", BindingFlags.GetProperty,
                    null, userProperty, null).ToString());
                mappingPropFlagsValue &= ~4L;
                customPropBagType.InvokeMember("[DispID=107]", BindingFlags.SetProperty, null, userProperty,
                    new object[] { mappingPropFlagsValue });
            } catch (Exception ex) {
                _exceptionLogger.Log(ex);
            }
        }

        /// <summary>
        /// Evaluates as (count is 1 and setting) or (count is 0 and clearing);
        /// UpdateFilingInformation calls it after the cabinet list has changed, so the counts
        /// reflect the new list.
        /// </summary>
        private bool IsGlobalFilingIndicatorRequireUpdate(bool setGlobalFilingindicator) {
            return GetFiledCabinets().Count == 1 & setGlobalFilingindicator ||
                (!GetFiledCabinets().Any() && !setGlobalFilingindicator);
        }

        /// <summary>
        /// An unsent item holding a MessageId was copied from another item and needs clearing.
        /// </summary>
        private bool IsItemPropertiesNeedClearing() {
            return !string.IsNullOrEmpty(GetCustomProperty("MessageId")) && !Sent;
        }

        private bool IsItemCreatedFromTemplate() {
            return !string.IsNullOrEmpty(GetCustomProperty("ItemCreatedFromTemplate"));
        }

        /// <summary>
        /// Only unsent items opened from an inspector get auto-refresh tracking.
        /// </summary>
        private bool IsAutoRefreshTrackingOnInspectorNeeded(bool isInitiatedFromInspector) {
            return !Sent & isInitiatedFromInspector;
        }

        private void UnsubscribeFromInspectorEvents() {
            HandleInspectorAutoRefreshEvents(SubsriptionAction.Unsubscribe);
        }

        /// <summary>
        /// Example: a draft with 120 recipients reads the first 50, while a sent item reads all
        /// 120.
        /// </summary>
        private int GetRecipientsMaximumCount(int recipientsCount) {
            return Sent ? recipientsCount : Math.Min(recipientsCount, 50);
        }

        /// <summary>
        /// Evaluates as (new appointment) or (response status none); for example a saved
        /// appointment with an accepted response is skipped unless forced.
        /// </summary>
        private bool IsUpdatingStateNeeded() {
            return MessageClass.Equals("IPM.Appointment", StringComparison.InvariantCultureIgnoreCase) && IsNewItem() || IsTrueAppointment();
        }

        private bool IsTrueAppointment() {
            return this.ResponseStatus == OlResponseStatus.olResponseNone;
        }

        private string GetConversationIdByHeaders() {

            var references = GetHeaderValue("References:");
            return GetConversationIdAsEmlReferenceValue(references);
        }

        private string GetConversationIdByMapiProperty() {
            string emlReference;
            try {
                emlReference = PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x1039001F")?.ToString();
            } catch (COMException) {
                //Property may be missing, other ways to get the conversation id are tried
                emlReference = string.Empty;
            }
            return GetConversationIdAsEmlReferenceValue(emlReference);
        }

        /// <summary>
        /// Splits on commas and spaces and takes the first token; Split always returns at least one
        /// element, so a value starting with a space yields an empty id and the chain continues.
        /// </summary>
        private string GetConversationIdAsEmlReferenceValue(string referenceValue) {
            var conversationId = string.Empty;
            if (!string.IsNullOrEmpty(referenceValue)) {
                var allReferences = referenceValue.Split(new[] { ',', ' ' });
                if (allReferences.Any()) {
                    conversationId = allReferences.First();
                }
            }
            return conversationId;
        }

        /// <summary>
        /// A single forced-reload attempt keeps this last fallback cheap.
        /// </summary>
        private string GetConversationIdAsMessageId(string messageId = "") {
            if (string.IsNullOrEmpty(messageId)) {
                return GetMessageId(1);
            }

            return messageId;
        }

        private void SaveInMemoryConversationId(string conversationId) {
            if (!string.IsNullOrEmpty(conversationId)) {
                _cachedConversationId = conversationId;
            }
        }

        /// <summary>
        /// Exact, case-sensitive comparison.
        /// </summary>
        private bool IsExistingMeetingOrAppointmentMessageClass() {
            return MessageClass.Equals("IPM.Appointment") || MessageClass.Equals("IPM.OLE.CLASS.{00061055-0000-0000-C000-000000000046}");
        }

        private bool IsInitialStateGettingForAutoRefresh() {
            return string.IsNullOrEmpty(_automaticRefreshState);
        }

        /// <summary>
        /// True when the transport header property is empty or missing.
        /// </summary>
        private bool IsSentItem() {
            var isSent = false;
            try {
                if (string.IsNullOrEmpty((string)PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x007D001E"))) {
                    isSent = true;
                }
            } catch (COMException) {
                //Missing transport headers property means there are no headers
                isSent = true;
            }

            return isSent;
        }

        /// <summary>
        /// SentDate text is parsed with current culture settings and subtracted from UtcNow; 20,000
        /// ms is the window. Example: sent 15 seconds ago gives true, 25 seconds gives false.
        /// </summary>
        private bool IsItemSentRecently() {
            return DateTime.UtcNow.Subtract(Convert.ToDateTime(SentDate)).TotalMilliseconds < 20000;
        }

        /// <summary>
        /// A missing record always allows writing; an inspector record allows it only when this
        /// instance came from a selection change.
        /// </summary>
        private bool ShouldItemStateBeUpdated(OutlookItemState outlookItemState) {
            return (outlookItemState == null || (outlookItemState.IsInspectorItem && this._isSelectionChange));
        }

        /// <summary>
        /// Saves proceed unless an attachment was just added and the state service says to ignore
        /// updates for this id; with no id yet, the save proceeds.
        /// </summary>
        private bool IsItemSaveShouldBePerformed() {
            var isItemSaveShouldBePerformed = true;

            if (this._isAttachmentJustAdded) {
                isItemSaveShouldBePerformed = !(_outlookItemDataId != null && this._outlookItemsStateService.ShouldItemStateUpdateBeIgnored(new Guid(_outlookItemDataId)));
            }

            return isItemSaveShouldBePerformed;
        }

        private bool IsVaultMessage() {
            return this.MessageClass.Equals("IPM.NOTE.ENTERPRISEVAULT.SHORTCUT", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Vault shortcut items never get their user properties changed.
        /// </summary>
        private bool CanChangeUserProperties()
        {
            return !IsVaultMessage();
        }

        /// <summary>
        /// Only new items wait one second before the state update that follows a save.
        /// </summary>
        private async Task DelayUpdatingItemState() {
            try {
                if (IsNewItem()) {
                    await Task.Delay(1000);
                }
            } catch (Exception ex) {
                _exceptionLogger.Log(ex);
            }
        }
        #endregion
    }
}
