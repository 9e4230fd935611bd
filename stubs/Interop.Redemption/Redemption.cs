// Stand-in for Redemption (Interop.Redemption), the extended MAPI library that the Outlook add-ins call through Outlook's
// session. Outlook and MAPI are not here: this plain stand-in holds the RDO objects as the add-ins use them (properties keep
// their values, collections hold what is added, ItemAdd can be raised); what only MAPI can do (filters, message formats)
// throws NotSupportedException. Part 022 (MAPITableClass) and part 055 (IRDOFolder, IRDOMail, IRDOSession, IRDOStore,
// TxStoreKind) declare some of Redemption's types themselves: those stay the project's and are not declared here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Redemption
{
    public enum rdoDefaultFolders { olFolderOutbox = 4, olFolderSentMail = 5 }

    public enum rdoSaveAsType { olRFC822 = 1024 }

    public enum rdoUserPropertyType { rdoString = 1 }

    public enum redDeleteFlags { dfMoveToDeletedItems = 1 }

    public delegate void IRDOItemsEvents_ItemAddEventHandler(RDOMail Item);

    public interface _MAPIProp { }

    public interface _IMAPITable { }

    public interface MAPITable : _IMAPITable { }

    /// <summary>MAPI properties of an RDO object by property tag or schema name (Redemption's indexed property Fields).</summary>
    public sealed class RDOFields
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[object PropTag]
        {
            get => values.TryGetValue(Convert.ToString(PropTag), out var value) ? value : null;
            // Keys are the tag converted to text and compared without case, so an integer tag and
            // the schema name of the same property are two separate entries here. Redemption
            // resolves both to one MAPI property.
            set => values[Convert.ToString(PropTag)] = value;
        }

        internal void CopyTo(RDOFields target)
        {
            foreach (var pair in values) target.values[pair.Key] = pair.Value;
        }
    }

    public abstract class RDOMapiObject : _MAPIProp
    {
        public RDOFields Fields { get; } = new RDOFields();
        public string EntryID { get; set; } = Guid.NewGuid().ToString("N").ToUpperInvariant();

        public void set_Fields(object PropTag, object Value) => Fields[PropTag] = Value;

        /// <summary>
        /// Save does nothing here: every value is kept from the moment it is set. Redemption writes
        /// changes to the store only on Save.
        /// </summary>
        public virtual void Save() { }

        internal static NotSupportedException NoMapi(string member) =>
            new NotSupportedException($"{member} needs MAPI through Redemption, which this stand-in does not have.");
    }

    public class RDOSession
    {
        public RDOStores Stores { get; } = new RDOStores();
        public object MAPIOBJECT { get; set; }
        public bool LoggedOn => MAPIOBJECT != null;

        /// <summary>
        /// A missing entry ID gives null here and the store argument is ignored, as it is in
        /// GetFolderFromID. Redemption raises an error when no message or folder has that ID.
        /// </summary>
        public RDOMail GetMessageFromID(string EntryIDMessage, object EntryIDStore = null, object Flags = null) =>
            Stores.SelectMany(store => store.AllFolders()).SelectMany(folder => folder.Items).FirstOrDefault(mail => mail.EntryID == EntryIDMessage);

        public RDOFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore = null, object Flags = null) =>
            Stores.SelectMany(store => store.AllFolders()).FirstOrDefault(folder => folder.EntryID == EntryIDFolder);

        /// <summary>
        /// No .msg file is created or read, and the message belongs to no folder, so its Parent and
        /// Store are null. Redemption creates the file at Path.
        /// </summary>
        public RDOMail CreateMessageFromMsgFile(string Path, object MessageClass = null, object FileFormat = null) =>
            new RDOMail { MessageClass = MessageClass as string ?? "IPM.Note", FilePath = Path };
    }

    public class RDOStores : IEnumerable<RDOStore>
    {
        private readonly List<RDOStore> stores = new List<RDOStore>();

        public int Count => stores.Count;

        public RDOStore Add(RDOStore store)
        {
            stores.Add(store);
            return store;
        }

        public IEnumerator<RDOStore> GetEnumerator() => stores.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class RDOStore : RDOMapiObject
    {
        private readonly Dictionary<rdoDefaultFolders, RDOFolder> defaultFolders = new Dictionary<rdoDefaultFolders, RDOFolder>();

        public RDOStore() => IPMRootFolder = new RDOFolder2 { Name = "Top of Information Store", Store = this };

        public string Name { get; set; }
        public RDOFolder IPMRootFolder { get; }

        public RDOFolder GetDefaultFolder(rdoDefaultFolders FolderType)
        {
            if (!defaultFolders.TryGetValue(FolderType, out var folder))
            {
                // The first call for a folder kind adds a subfolder of IPMRootFolder named after
                // the enum member, for example olFolderOutbox. Redemption opens the store's
                // existing default folder instead.
                folder = IPMRootFolder.Folders.Add(FolderType.ToString());
                defaultFolders.Add(FolderType, folder);
            }
            return folder;
        }

        internal IEnumerable<RDOFolder> AllFolders() => IPMRootFolder.WithSubfolders();
    }

    public class RDOFolder : RDOMapiObject
    {
        public RDOFolder()
        {
            Items = new RDOItems(this);
            Folders = new RDOFolders(this);
        }

        public string Name { get; set; }
        public RDOItems Items { get; }
        public RDOFolders Folders { get; }
        public RDOStore Store { get; internal set; }

        internal IEnumerable<RDOFolder> WithSubfolders() =>
            new[] { this }.Concat(Folders.Cast<RDOFolder>().SelectMany(folder => folder.WithSubfolders()));
    }

    public class RDOFolder2 : RDOFolder
    {
        public RDOFolderFields FolderFields { get; } = new RDOFolderFields();
    }

    public class RDOFolderFields : IEnumerable
    {
        private readonly List<RDOFolderField> fields = new List<RDOFolderField>();

        public RDOFolderField Add(string Name, rdoUserPropertyType Type)
        {
            var field = fields.FirstOrDefault(f => f.Name == Name) ?? new RDOFolderField(fields) { Name = Name, Type = Type };
            if (!fields.Contains(field)) fields.Add(field);
            return field;
        }

        public IEnumerator GetEnumerator() => fields.GetEnumerator();
    }

    public class RDOFolderField
    {
        private readonly List<RDOFolderField> owner;

        internal RDOFolderField(List<RDOFolderField> owner) => this.owner = owner;

        public string Name { get; set; }
        public rdoUserPropertyType Type { get; set; }

        public void Delete() => owner.Remove(this);
    }

    public class RDOFolders : IEnumerable
    {
        private readonly RDOFolder parent;
        private readonly List<RDOFolder> folders = new List<RDOFolder>();

        internal RDOFolders(RDOFolder parent) => this.parent = parent;

        public int Count => folders.Count;

        public RDOFolder Add(string Name, object Type = null)
        {
            var folder = new RDOFolder2 { Name = Name, Store = parent.Store };
            folders.Add(folder);
            return folder;
        }

        public IEnumerator GetEnumerator() => folders.GetEnumerator();
    }

    public class RDOItems : IEnumerable<RDOMail>
    {
        private readonly List<RDOMail> items = new List<RDOMail>();

        internal RDOItems(RDOFolder parent) => Parent = parent;

        public event IRDOItemsEvents_ItemAddEventHandler ItemAdd;

        public RDOFolder Parent { get; }
        public int Count => items.Count;

        /// <summary>The item at a 1-based index.</summary>
        public RDOMail this[object Index] => items[Convert.ToInt32(Index) - 1];

        public RDOMail Add(object Type = null)
        {
            var mail = new RDOMail { MessageClass = Type as string ?? "IPM.Note", Parent = Parent };
            items.Add(mail);
            // ItemAdd is raised inside Add, before the caller sets any property or calls Save. In
            // Redemption the event comes from the folder once the new message is saved.
            ItemAdd?.Invoke(mail);
            return mail;
        }

        internal void Remove(RDOMail mail) => items.Remove(mail);

        public RDOItems Restrict(string Filter) => throw RDOMapiObject.NoMapi(nameof(Restrict));
        public RDOMail Find(string Filter) => throw RDOMapiObject.NoMapi(nameof(Find));
        public RDOMail FindNext() => throw RDOMapiObject.NoMapi(nameof(FindNext));

        public IEnumerator<RDOMail> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class RDOMail : RDOMapiObject
    {
        public string MessageClass { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string HTMLBody { get; set; }
        public string RTFBody { get; set; }
        public string To { get; set; }
        public string CC { get; set; }
        public string BCC { get; set; }
        public string SenderName { get; set; }
        public string SenderEmailAddress { get; set; }
        public string SenderEmailType { get; set; }
        public bool Sent { get; set; }
        public DateTime SentOn { get; set; }
        public DateTime CreationTime { get; set; } = DateTime.Now;
        public RDORecipients Recipients { get; set; } = new RDORecipients();
        public RDOAddressEntry Sender { get; set; }
        public RDOAccount Account { get; set; }
        public RDOAttachments Attachments { get; } = new RDOAttachments();
        public RDOUserProperties UserProperties { get; } = new RDOUserProperties();
        public RDOFolder Parent { get; internal set; }
        public RDOStore Store => Parent?.Store;

        /// <summary>The .msg file the message was created from, if any.</summary>
        public string FilePath { get; internal set; }

        /// <summary>
        /// DeleteFlags is ignored, so dfMoveToDeletedItems removes the message outright instead of
        /// moving it to Deleted Items.
        /// </summary>
        public void Delete(object DeleteFlags = null) => Parent?.Items.Remove(this);

        public RDOMail Move(RDOFolder DestFolder)
        {
            Parent?.Items.Remove(this);
            var moved = DestFolder.Items.Add(MessageClass);
            CopyTo(moved);
            moved.EntryID = EntryID;
            return moved;
        }

        public void CopyTo(object Item)
        {
            var target = (RDOMail)Item;
            Fields.CopyTo(target.Fields);
            (target.Subject, target.Body, target.HTMLBody, target.RTFBody) = (Subject, Body, HTMLBody, RTFBody);
            (target.To, target.CC, target.BCC, target.Sent, target.SentOn) = (To, CC, BCC, Sent, SentOn);
            (target.SenderName, target.SenderEmailAddress, target.SenderEmailType) = (SenderName, SenderEmailAddress, SenderEmailType);
            (target.Recipients, target.Sender, target.Account) = (Recipients, Sender, Account);
            foreach (RDOAttachment attachment in Attachments) target.Attachments.Add(attachment.FileName).Hidden = attachment.Hidden;
        }

        public void SaveAs(string Path, object Type = null) => throw NoMapi(nameof(SaveAs));

        public void Import(string Path, object Type) => throw NoMapi(nameof(Import));
    }

    public class RDOAttachments : IEnumerable
    {
        private readonly List<RDOAttachment> attachments = new List<RDOAttachment>();

        public int Count => attachments.Count;

        /// <summary>The attachment at a 1-based index.</summary>
        public RDOAttachment Item(object Index) => attachments[Convert.ToInt32(Index) - 1];

        public RDOAttachment Add(object Source)
        {
            // Source is kept as FileName exactly as given, full path included, and no file is
            // read. Redemption reads the file and keeps only its name.
            var attachment = new RDOAttachment(this) { FileName = Convert.ToString(Source) };
            attachments.Add(attachment);
            return attachment;
        }

        internal void Remove(RDOAttachment attachment) => attachments.Remove(attachment);

        public IEnumerator GetEnumerator() => attachments.GetEnumerator();
    }

    public class RDOAttachment : RDOMapiObject
    {
        private readonly RDOAttachments owner;

        internal RDOAttachment(RDOAttachments owner) => this.owner = owner;

        public string FileName { get; set; }
        public bool Hidden { get; set; }

        public void Delete() => owner.Remove(this);
    }

    public class RDORecipients : IEnumerable
    {
        private readonly List<RDORecipient> recipients = new List<RDORecipient>();

        public int Count => recipients.Count;

        /// <summary>The recipient at a 1-based index.</summary>
        public RDORecipient this[object Index] => recipients[Convert.ToInt32(Index) - 1];

        public RDORecipient Add(object Name)
        {
            var recipient = new RDORecipient { Name = Convert.ToString(Name) };
            recipients.Add(recipient);
            return recipient;
        }

        public IEnumerator GetEnumerator() => recipients.GetEnumerator();
    }

    public class RDORecipient : RDOMapiObject
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public string SMTPAddress { get; set; }
        public int Type { get; set; }
        public RDOAddressEntry AddressEntry { get; set; }
    }

    public class RDOAddressEntry : RDOMapiObject
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public string SMTPAddress { get; set; }
    }

    public class RDOAccount
    {
        public string Name { get; set; }
    }

    public class RDOUserProperties : IEnumerable
    {
        private readonly List<object> properties = new List<object>();

        public int Count => properties.Count;

        public IEnumerator GetEnumerator() => properties.GetEnumerator();
    }

    public class RDOExceptions : IEnumerable
    {
        private readonly List<object> exceptions = new List<object>();

        public int Count => exceptions.Count;

        public IEnumerator GetEnumerator() => exceptions.GetEnumerator();
    }
}

namespace Interop.Redemption
{
    // Part 027 imports this namespace (the interop's name under another build); it uses none of its types.
    internal static class NamespaceOfTheInterop { }
}
