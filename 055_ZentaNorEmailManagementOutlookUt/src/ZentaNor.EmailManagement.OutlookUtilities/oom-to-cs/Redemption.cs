using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Redemption
{
    /// <summary>
    /// The RDOFolder object allows you to perform many of the tasks normally performed in the Outlook user interface, such as look through a folder and its contents, copy, move, delete, or create items such as messages, contacts, and appointments.For example, if you want to retrieve a specific folder, have a look at its items and delete those that are older than 30 days, you will use a RDOFolder object to do that. The RDOStore object Folders property returns a RDOFolders collection of RDOFolder objects, which can be used to access Outlook folders.
    /// </summary>
    [Guid("15B8597F-0A55-4361-AE8B-1F690BC61EE4")]
    [ComImport]
    [TypeIdentifier]
    public interface IRDOFolder : _MAPIProp
    {
        /// <summary>
        /// PropTag travels as a VARIANT, so the indexer accepts whatever key types the library
        /// accepts. IndexerName keeps the visible member name Fields instead of the C# default
        /// Item.
        /// </summary>
        [DispId(3)]
        [IndexerName("Fields")]
        object this[[In, MarshalAs(UnmanagedType.Struct)] object PropTag]
        {
            // The value comes back as a VARIANT and surfaces as object, so callers cast it to the
            // CLR type that matches the property.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(3)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            // The assigned value is converted to a VARIANT, so its CLR type decides the variant
            // type that is written.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(3)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        /// <summary>
        /// Returns EntryID string of this folder. Read-only.
        /// </summary>
        [DispId(9)]
        string EntryID
        {
            // BStr marshaling returns a new managed string on each read, so compare two reads with
            // string equality, not reference equality.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(9)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Use it to read or set the folder name.
        /// </summary>
        [DispId(0)]
        string Name
        {
            // Dispatch ID 0 is the default member, so a late-bound read of the folder itself
            // yields its name.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            // The new name is passed as a BSTR, and a null string arrives as a null BSTR.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Use RDOFolder.Items to retrieve Items collection and work with its items.
        /// </summary>
        [DispId(17)]
        RDOItems Items
        {
            // The returned collection is a separate COM object with its own wrapper, so releasing
            // the folder does not release it.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(17)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Returns RDOFolders subfolders collection. Read-only.
        /// RDOFolder.Folders collection is updated automatically when a folder is added or deleted.
        /// </summary>
        [DispId(18)]
        RDOFolders Folders
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(18)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// The default member is named _Item, but only Add and enumeration are declared, so lookup by
    /// name has to go through enumeration or late binding.
    /// </summary>
    [DefaultMember("_Item")]
    [Guid("E7707B13-1256-4BB0-A1AB-A59F1B6EEF9C")]
    [ComImport]
    [TypeIdentifier]
    public interface IRDOFolders : IEnumerable
    {
        /// <summary>
        /// Type is optional; when it is omitted, a missing-parameter VARIANT is sent and the
        /// library applies its own default.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        [return: MarshalAs(UnmanagedType.Interface)]
        RDOFolder Add([In, MarshalAs(UnmanagedType.BStr)] string Name,
             [Optional, In, MarshalAs(UnmanagedType.Struct)] object Type);

        /// <summary>
        /// The custom marshaler turns the COM enumerator into an IEnumerator so foreach works. The
        /// assembly name in MarshalType must stay resolvable at run time, and new hides the
        /// inherited IEnumerable member with this marshaled one.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }

    /// <summary>
    /// Only the members listed here can be called early-bound through this declaration, and the
    /// GUID is what identifies the COM interface.
    /// </summary>
    [Guid("D85047E0-7767-4D48-86B6-28BDB5728ABB")]
    [ComImport]
    [TypeIdentifier]
    public interface IRDOMail : _MAPIProp
    {
        /// <summary>
        /// This is the same Fields indexer as on folders and stores: the key and value travel as
        /// VARIANTs under dispatch ID 3.
        /// </summary>
        [IndexerName("Fields")]
        [DispId(3)]
        object this[[In, MarshalAs(UnmanagedType.Struct)] object PropTag]
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Struct)]
            [DispId(3)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            [DispId(3)]
            set;
        }

        /// <summary>
        /// Saves the message the Inbox or to the visible folder of MAPI if the message was opened by RDOItems.Find or RDOFolder.GetMessageFromID.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        void Save();

        /// <summary>
        /// Returns MAPI/Outlook EntryID string.With WAB/Contacts, returns card ID string. Read-only.
        /// </summary>
        [DispId(201)]
        string EntryID
        {
            // Mail entry IDs use dispatch ID 201, not the 9 that folders and stores use, so
            // members cannot be copied between these interfaces without checking their IDs.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(201)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// A string that represents the message's subject. A message read using RDO reflects offline changes to a remote. user's mailbox. Read/write.
        /// </summary>
        [DispId(0)]
        string Subject
        {
            // Dispatch ID 0 is the default member here, so a late-bound read of the message yields
            // its subject.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(0)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            [DispId(0)]
            set;
        }

        /// <summary>
        /// A string that represents the message's body text. A message read using RDO reflects offline changes to a remote. user's mailbox. Read/write.
        /// </summary>
        [DispId(11)]
        string Body
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(11)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            [DispId(11)]
            set;
        }

        /// <summary>
        /// A string that represents the message's HTML body text. A message read using RDO reflects offline changes to a remote. user's mailbox. Read/write.
        /// </summary>
        [DispId(26)]
        string HTMLBody
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(26)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            [DispId(26)]
            set;
        }

        /// <summary>
        /// Use SenderEmailAddress to retrieve or set sender's e-mail address. If message owner (0 – olViewerOwner) or delegate (2 – olDelegateSendOnBehalfOf) - message is being sent by someone else on behalf of the owner, SenderEmailAddress denotes the owner's e-mail address while Sender will return sender RDOAddressEntry.
        /// </summary>
        [DispId(50)]
        string SenderEmailAddress
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(50)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            [DispId(50)]
            set;
        }

        /// <summary>
        /// Use SenderEmailType to retrieve or set sender's e-mail type. It can be "SMTP" or "EX".
        /// </summary>
        [DispId(51)]
        string SenderEmailType
        {
            // Check this before treating SenderEmailAddress as an SMTP address, because the
            // summary allows EX as well.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(51)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            [DispId(51)]
            set;
        }

        /// <summary>
        /// Returns the time that the message was sent, or zero if not sent yet. Read-only.
        /// </summary>
        [DispId(57)]
        DateTime SentOn
        {
            // DateTime is a value type, so an unsent message cannot return null. The summary's
            // zero arrives as the DateTime converted from that value, and callers must compare
            // against that value instead of null.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(57)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(57)]
            [param: In]
            set;
        }

        /// <summary>
        /// Message body as string with PR_RTF_COMPRESSED MAPI tag. If there is no PR_RTF_COMPRESSED tag, it will return PR_BODY.
        /// </summary>
        [DispId(69)]
        string RTFBody
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(69)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            [DispId(69)]
            set;
        }

        /// <summary>
        /// Deletes a message.
        /// </summary>
        /// <param name="DeleteFlags">By default this value is 0. If the value is nonzero, it means the message should be deleted within the specified number of seconds. The message may or may not be actually deleted when this call returns.</param>
        [DispId(55)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Delete([Optional, In, MarshalAs(UnmanagedType.Struct)] object DeleteFlags);

        /// <summary>
        /// Moves the message from the original location (the message store to which it belongs) to the specified folder.Check RDOSession.GetMessageFromID to learn how to get EntryIDMessage.
        /// </summary>
        /// <param name="DestFolder">The new parent folder for the message.</param>
        /// <returns>Moved Message.</returns>
        [DispId(68)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        RDOMail Move([In, MarshalAs(UnmanagedType.Interface)] RDOFolder DestFolder);

        /// <summary>
        /// Use RDOMail.Recipients to retrieve Recipients collection and work with its items.
        /// </summary>
        [DispId(77)]
        RDORecipients Recipients
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(77)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Interface)]
            [DispId(77)]
            set;
        }

        /// <summary>
        /// Use RDOMail.Sender to retrieve or set sender RDOAddressEntry. If message owner (0 – olViewerOwner) or delegate (2 – olDelegateSendOnBehalfOf) - message is being sent by someone else on behalf of the owner, SenderEmailAddress property will denote the owner's e-mail address while Sender will return sender RDOAddressEntry.
        /// </summary>
        [DispId(79)]
        RDOAddressEntry Sender
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(79)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Interface)]
            [DispId(79)]
            set;
        }

        /// <summary>
        /// Returns the parent RDOStore object of the item representing the message store. This lets you find out what message store contains this item or create a copy of a message in the same store.
        /// </summary>
        [DispId(81)]
        RDOStore Store
        {
            // Store.EntryID is the value that GetMessageFromID and GetStoreFromID take as the
            // store argument.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(81)]
            get;
        }

        /// <summary>
        /// RDOMail.Account represents a MAPI message store account. In Microsoft Exchange, a user or public folder has an Exchange message store, and accounts are represented by RDOAccount. Call the RDOSession.Accounts method to get information about all of the message stores to which the current profile has access. Account can only be set when sending a message; you use it to specify the account from which to send the message.
        /// </summary>
        [DispId(89)]
        RDOAccount Account
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(89)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Interface)]
            [DispId(89)]
            set;
        }

        /// <summary>
        /// Use RDOMail.UserProperties to access to the custom UserProperty object of a message and its properties.
        /// </summary>
        [DispId(1610809504)]
        RDOUserProperties UserProperties
        {
            // This is a Redemption collection type, distinct from the Outlook UserProperties
            // interface; the two are not interchangeable.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610809504)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// RDOSession object lets you work with RDO at the Outlook profile/Messaging API (MAPI) Session (session of the current user profile) level. It allows you to logon to a MAPI/Exchange server and access mailboxes, folders and messages. If you are not using any MAPI Profile, you can log on without one, by passing Logon method an AccountEntry key obtained from either of your mailbox account items: Exchange RDOAccount.AccountEntry property and IMAP/Internet RDOAccount.AccountEntry property. The RDOSession object is the root entity: it provides access to every object in your Outlook store. Use it with GetMessageFromID, GetFolderFromID and GetStoreFromID method to view or modify the specified object.
    ///
    /// Using the GetSharedDefaultFolder and GetDefaultFolder methods of the RDOSession object, you can get default and shared Outlook folders such as Inbox, Outbox, Journal, Notes, Sent Items, Tasks, and others.
    ///
    /// Accounts, AddressBook, Stores and other Session properties also return super-useful RDO objects: RDOAccounts, RDOAddressBook, RDOStores, etc... Thus you can find out how many e-mail accounts there are in the profile or view its address books hierarchy:
    /// </summary>
    [Guid("E54C5168-AA8C-405F-9C14-A4037302BD9D")]
    [TypeIdentifier]
    [ComImport]
    public interface IRDOSession
    {
        [DispId(2)]
        bool LoggedOn
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2)]
            get;
        }

        /// <summary>
        /// Marshaled as IUnknown, so assigning this passes a raw interface pointer, such as an
        /// existing MAPI session object, without VARIANT wrapping.
        /// </summary>
        [DispId(3)]
        object MAPIOBJECT
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(3)]
            [return: MarshalAs(UnmanagedType.IUnknown)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            [param: MarshalAs(UnmanagedType.IUnknown)]
            [DispId(3)]
            set;
        }

        /// <summary>
        /// Every argument is optional, and omitted ones arrive as missing-parameter VARIANTs, so
        /// pass only the values that differ from the library's defaults.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void Logon([Optional, In, MarshalAs(UnmanagedType.Struct)] object ProfileName,
             [Optional, In, MarshalAs(UnmanagedType.Struct)] object Password,
             [Optional, In, MarshalAs(UnmanagedType.Struct)] object ShowDialog,
             [Optional, In, MarshalAs(UnmanagedType.Struct)] object NewSession,
             [Optional, In, MarshalAs(UnmanagedType.Struct)] object ParentWindowHandle,
             [Optional, In, MarshalAs(UnmanagedType.Struct)] object NoMail);

        /// <summary>
        /// Returns an RDOMail object by EntryID; optionally - EntryID of the store the message is stored in, and the flags affecting how message is opened.
        /// </summary>
        /// <param name="EntryIDMessage">EntryID of the message. Obtainable from RDOMail.EntryID or RDOFolder.EntryID for public folder messages.</param>
        /// <param name="EntryIDStore">Optional.EntryID of the store where the message is stored. Obtainable from RDOMail.Store.EntryID or RDOFolder.Store.EntryID for messages in a public folder.</param>
        /// <param name="Flags">Optional.Flags affecting how the message is opened: 0 - fully MAPI-enabled RDOMail object is returned. Notes and Journal messages are returned as regular messages. 1 - "Lightweight" RDOMail object is returned.Works faster than option 0, but is less powerful: provides no access to attachments, recipients and so on.Just an Body, IMAP message UID, etc. This option also shows Notes and Journal messages as Notes and RDOJournal items.</param>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        [return: MarshalAs(UnmanagedType.Interface)]
        RDOMail GetMessageFromID([In, MarshalAs(UnmanagedType.BStr)] string EntryIDMessage,
             [Optional, In, MarshalAs(UnmanagedType.Struct)] object EntryIDStore, [Optional, In, MarshalAs(UnmanagedType.Struct)] object Flags);

        /// <summary>
        /// Returns an RDOStore object by EntryID and Flags.
        /// </summary>
        /// <param name="EntryIDStore">Optional.EntryID of the store where the message is stored. Obtainable from RDOMail.Store.EntryID or RDOFolder.Store.EntryID for messages in a public folder.</param>
        /// <param name="Flags">Optional. Please see GetMessageFromID.</param>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        [return: MarshalAs(UnmanagedType.Interface)]
        RDOStore GetStoreFromID([In, MarshalAs(UnmanagedType.BStr)] string EntryIDStore,
             [Optional, In, MarshalAs(UnmanagedType.Struct)] object Flags);
    }

    /// <summary>
    /// When you use Microsoft Outlook, there are two message store types: Exchangeand Personal Folder File(PST or "Personal store"). The RDOStore object encapsulates both of them and allows to control:
    ///
    /// - Folder properties. Where Outlook stores its folders. In the Outlook UI, only the message store name can be changed. RDOStore object can return EntryID and change store name in addition to that.
    /// - Folder tree. The RDOFolders collection returned by the RDOStore.IPMRootFolder.Folders property can be used to get default folders (e.g. storeObj.IPMRootFolder.Folders("Inbox")) or loop through all folders of the store (e.g. for folderObj in storeObj.IPMRootFolder.Folders).
    ///
    /// RDO dramatically simplifies folder tree manipulations. For example, to create a subfolder within the existing "Inbox" folder:
    /// </summary>
    [Guid("1EDC0526-2A75-4DBC-B532-B3402B699B1B")]
    [ComImport]
    [TypeIdentifier]
    public interface IRDOStore : _MAPIProp
    {
        [IndexerName("Fields")]
        [DispId(3)]
        object this[[In, MarshalAs(UnmanagedType.Struct)] object PropTag]
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Struct)]
            [DispId(3)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(3)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        /// <summary>
        /// StoreKind distinguishes the Exchange and personal-file stores that, per the summary,
        /// this interface covers.
        /// </summary>
        [DispId(101)]
        TxStoreKind StoreKind
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(101)]
            get;
        }

        [DispId(104)]
        RDOFolder IPMRootFolder
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(104)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Returns RDOFolder object by EntryID.
        /// </summary>
        /// <param name="EntryID">EntryID of the required folder.</param>
        /// <param name="Flags">Reserved - must be nil or 0.</param>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        [return: MarshalAs(UnmanagedType.Interface)]
        RDOFolder GetFolderFromID([In, MarshalAs(UnmanagedType.BStr)] string EntryID,
             [Optional, In, MarshalAs(UnmanagedType.Struct)] object Flags);

        /// <summary>
        /// Returns EntryID string of the current store. For the default mail store of primary Exchange profile, the entryid looks as follows: "00000000DCA740C8C042101AE4BB00AA002FE9020000444F4D494B2E444C4C003E4EC425743DD0118C1C00AA004A0D3100000000"
        /// </summary>
        [DispId(9)]
        string EntryID
        {
            // Pass this value as EntryIDStore to GetMessageFromID, or to GetStoreFromID to reopen
            // the same store.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(9)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }
}
