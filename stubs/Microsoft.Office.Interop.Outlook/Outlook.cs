// Stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook): the interfaces, enums and events that the
// ZentaNor code uses, with no logic of Outlook. Types the first commit declares itself (AddressEntry, UserProperty,
// UserProperties, _UserDefinedProperties, _ReportItem, _SharingItem, the ApplicationEvents_* delegates, COMAddIns) are
// left out: a member that hands one of them back is typed dynamic here, as are the values Outlook hands back as variants.
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
	public interface Application
	{
		Explorers Explorers { get; }
		Inspectors Inspectors { get; }
		NameSpace Session { get; }
		string Name { get; }
		string Version { get; }
		dynamic COMAddIns { get; }
		NameSpace GetNamespace(string Type);
		dynamic CreateItem(OlItemType ItemType);
		Explorer ActiveExplorer();
	}

	public interface _NameSpace
	{
		Application Application { get; }
		Accounts Accounts { get; }
		Store DefaultStore { get; }
		Recipient CurrentUser { get; }
		dynamic MAPIOBJECT { get; }
		dynamic GetAddressEntryFromID(string ID);
		MAPIFolder GetFolderFromID(string EntryIDFolder, [Optional] object EntryIDStore);
		dynamic GetItemFromID(string EntryIDItem, [Optional] object EntryIDStore);
		dynamic OpenSharedItem(string Path);
	}

	public interface NameSpace : _NameSpace { }

	public interface Store
	{
		string StoreID { get; }
		string DisplayName { get; }
		MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
	}

	public interface Account
	{
		OlAccountType AccountType { get; }
		Recipient CurrentUser { get; }
		Store DeliveryStore { get; }
		string DisplayName { get; }
		string SmtpAddress { get; }
		OlExchangeConnectionMode ExchangeConnectionMode { get; }
	}

	public interface Accounts : IEnumerable
	{
		int Count { get; }
	}

	public interface ExchangeUser
	{
		string ID { get; }
		string PrimarySmtpAddress { get; }
	}

	public interface Recipient
	{
		string Name { get; }
		string EntryID { get; }
		bool Resolved { get; }
		int Type { get; set; }
		dynamic AddressEntry { get; }
		PropertyAccessor PropertyAccessor { get; }
	}

	public interface Recipients : IEnumerable
	{
		int Count { get; }
		[IndexerName("_Default")] Recipient this[object Index] { get; }
		Recipient Add(string Name);
	}

	public interface PropertyAccessor
	{
		dynamic GetProperty(string SchemaName);
		void SetProperty(string SchemaName, object Value);
		void DeleteProperty(string SchemaName);
		string BinaryToString(object Value);
	}

	public delegate void ItemEvents_10_AttachmentAddEventHandler(Attachment Attachment);

	public delegate void ItemEvents_10_AttachmentRemoveEventHandler(Attachment Attachment);

	/// <summary>The events of an Outlook item that its attachments raise.</summary>
	public interface ItemEvents_10_Event
	{
		event ItemEvents_10_AttachmentAddEventHandler AttachmentAdd;
		event ItemEvents_10_AttachmentRemoveEventHandler AttachmentRemove;
	}

	public interface Attachment
	{
		string DisplayName { get; set; }
		string FileName { get; }
		int Index { get; }
		dynamic Parent { get; }
		OlAttachmentType Type { get; }
		PropertyAccessor PropertyAccessor { get; }
		void SaveAsFile(string Path);
	}

	public interface Attachments : IEnumerable
	{
		int Count { get; }
		[IndexerName("_Default")] Attachment this[object Index] { get; }
		Attachment Add(object Source, [Optional] object Type, [Optional] object Position, [Optional] object DisplayName);
		void Remove(int Index);
	}

	/// <summary>The members that Outlook's items share.</summary>
	public interface _OutlookItem
	{
		string EntryID { get; }
		string Subject { get; set; }
		string Body { get; set; }
		string MessageClass { get; set; }
		string ConversationID { get; }
		string ConversationIndex { get; }
		DateTime CreationTime { get; }
		OlSensitivity Sensitivity { get; set; }
		dynamic Parent { get; }
		NameSpace Session { get; }
		Attachments Attachments { get; }
		PropertyAccessor PropertyAccessor { get; }
		dynamic UserProperties { get; }
		Conflicts Conflicts { get; }
		Recipients Recipients { get; }
		Account SendUsingAccount { get; set; }
		Inspector GetInspector { get; }
		void Save();
		void SaveAs(string Path, [Optional] object Type);
		void Close(OlInspectorClose SaveMode);
		void Delete();
	}

	public interface MailItem : _MailItem { }

	public interface _MailItem : _OutlookItem
	{
		string HTMLBody { get; set; }
		OlBodyFormat BodyFormat { get; set; }
		string To { get; set; }
		string CC { get; set; }
		string BCC { get; set; }
		bool Sent { get; }
		DateTime SentOn { get; }
		string SenderEmailAddress { get; }
		string SenderEmailType { get; }
		string SenderName { get; }
		dynamic Sender { get; set; }
		string VotingResponse { get; set; }
		MAPIFolder SaveSentMessageFolder { get; set; }
		void Send();
		MailItem Forward();
		MailItem Reply();
		MailItem ReplyAll();
	}

	public interface MeetingItem : _OutlookItem
	{
		bool Sent { get; }
		DateTime SentOn { get; }
		string SenderEmailAddress { get; }
		string SenderEmailType { get; }
		MAPIFolder SaveSentMessageFolder { get; set; }
		AppointmentItem GetAssociatedAppointment(bool AddToCalendar);
		MeetingItem Forward();
		MailItem Reply();
		MailItem ReplyAll();
	}

	public interface AppointmentItem : _OutlookItem
	{
		string Location { get; set; }
		OlResponseStatus ResponseStatus { get; }
		dynamic GetOrganizer();
	}

	public interface ReportItem : _OutlookItem { }

	public interface ContactItem : _OutlookItem { }

	public interface TaskItem : _OutlookItem { }

	public interface SharingItem : _OutlookItem
	{
		OlBodyFormat BodyFormat { get; set; }
		string To { get; set; }
		string CC { get; set; }
		string BCC { get; set; }
		bool Sent { get; }
		DateTime SentOn { get; }
	}

	public interface Conflicts : IEnumerable
	{
		int Count { get; }
	}

	public interface Inspector
	{
		dynamic CurrentItem { get; }
		OlEditorType EditorType { get; }
		dynamic WordEditor { get; }
		void Display([Optional] object Modal);
	}

	/// <summary>The events of an inspector that the add-in follows.</summary>
	public interface InspectorEvents_10_Event
	{
		event Action Close;
	}

	public delegate void ApplicationEvents_11_ItemSendEventHandler(object Item, ref bool Cancel);

	public delegate void ApplicationEvents_11_QuitEventHandler();

	/// <summary>The events Outlook raises for an e-mail being sent and for quitting.</summary>
	public interface ApplicationEvents_11_Event
	{
		event ApplicationEvents_11_ItemSendEventHandler ItemSend;
		event ApplicationEvents_11_QuitEventHandler Quit;
	}

	public delegate void ExplorersEvents_NewExplorerEventHandler(Explorer Explorer);

	/// <summary>Outlook's open explorers; a new one is announced.</summary>
	public interface Explorers : IEnumerable
	{
		event ExplorersEvents_NewExplorerEventHandler NewExplorer;
	}

	public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector Inspector);

	/// <summary>Outlook's open inspectors; a new one is announced.</summary>
	public interface Inspectors : IEnumerable
	{
		event InspectorsEvents_NewInspectorEventHandler NewInspector;
	}

	public delegate void ExplorerEvents_10_InlineResponseEventHandler(object Item);

	/// <summary>The events of an explorer that the add-in follows.</summary>
	public interface ExplorerEvents_10_Event
	{
		event Action Activate;
		event Action Close;
		event Action SelectionChange;
		event Action AttachmentSelectionChange;
		event Action FolderSwitch;
		event Action ViewSwitch;
		event ExplorerEvents_10_InlineResponseEventHandler InlineResponse;
		event Action InlineResponseClose;
	}

	public interface Explorer
	{
		object ActiveInlineResponse { get; }
		dynamic ActiveInlineResponseWordEditor { get; }
		MAPIFolder CurrentFolder { get; set; }
		Selection Selection { get; }
	}

	public interface Selection : IEnumerable
	{
		int Count { get; }
		[IndexerName("_Default")] dynamic this[object Index] { get; }
	}

	public interface MAPIFolder
	{
		string EntryID { get; }
		string StoreID { get; }
		Store Store { get; }
		Items Items { get; }
		dynamic CurrentView { get; }
		UserDefinedProperties UserDefinedProperties { get; }
	}

	public interface Folder : MAPIFolder { }

	public interface Items : IEnumerable, ItemsEvents_Event
	{
		int Count { get; }
		[IndexerName("_Default")] dynamic this[object Index] { get; }
		dynamic Find(string Filter);
		dynamic FindNext();
		Items Restrict(string Filter);
	}

	public delegate void ItemsEvents_ItemAddEventHandler(object Item);

	public interface ItemsEvents_Event
	{
		event ItemsEvents_ItemAddEventHandler ItemAdd;
	}

	public interface UserDefinedProperties : IEnumerable
	{
		UserDefinedProperty Add(string Name, OlUserPropertyType Type, [Optional] object DisplayFormat, [Optional] object Formula);
	}

	public interface UserDefinedProperty
	{
		void Delete();
	}

	public interface ItemProperties : IEnumerable { }

	/// <summary>Named only by a using alias in the code.</summary>
	public interface InternetOnly { }

	/// <summary>Named only by a using alias in the code.</summary>
	public interface TableOperator { }

	/// <summary>Named only by a using alias in the code.</summary>
	public class ViewSwitchEventArgs : EventArgs { }

	public enum OlItemType { olMailItem = 0 }

	public enum OlMailRecipientType { olTo = 1, olCC = 2 }

	public enum OlSaveAsType { olTXT = 0, olMSGUnicode = 9 }

	public enum OlBodyFormat { olFormatUnspecified = 0, olFormatHTML = 2 }

	public enum OlDefaultFolders { olFolderOutbox = 4, olFolderSentMail = 5 }

	public enum OlUserPropertyType { olText = 1, olYesNo = 6 }

	public enum OlSensitivity { olNormal = 0 }

	public enum OlResponseStatus { olResponseNone = 0 }

	public enum OlInspectorClose { olDiscard = 1, olPromptForSave = 2 }

	public enum OlEditorType { olEditorWord = 4 }

	public enum OlExchangeConnectionMode { olCachedConnectedHeaders = 500, olCachedConnectedDrizzle = 600, olCachedConnectedFull = 700, olOnline = 800 }

	public enum OlAddressEntryUserType { olExchangeUserAddressEntry = 0, olExchangeRemoteUserAddressEntry = 5 }

	public enum OlAccountType { olExchange = 0, olOtherAccount = 5 }

	public enum OlAttachmentType { olByValue = 1, olEmbeddeditem = 5, olOLE = 6 }
}

namespace Microsoft.Office.Interop.Outlook
{
	// Outlook's application object as the loader hands it to an add-in: an Outlook that is running with no window open and no
	// account set up; it raises none of its events.
	public class ApplicationClass : Application, ApplicationEvents_11_Event
	{
		private readonly NameSpaceClass session;

		public ApplicationClass() => session = new NameSpaceClass(this);

		public event ApplicationEvents_11_ItemSendEventHandler ItemSend { add { } remove { } }
		public event ApplicationEvents_11_QuitEventHandler Quit { add { } remove { } }

		public Explorers Explorers { get; } = new ExplorersClass();
		public Inspectors Inspectors { get; } = new InspectorsClass();
		public NameSpace Session => session;
		public string Name => "Outlook";
		public string Version => "16.0.0.0";
		/// <summary>
		/// COMAddIns is null, so any member read from it fails at run time. Outlook returns the
		/// collection of its loaded COM add-ins.
		/// </summary>
		public dynamic COMAddIns => null;
		/// <summary>
		/// Any Type string gives the same namespace here. Outlook supports only "MAPI" and fails on
		/// other values.
		/// </summary>
		public NameSpace GetNamespace(string Type) => session;
		/// <summary>
		/// CreateItem always throws a COMException here. Outlook returns a new unsaved item, such
		/// as a MailItem for olMailItem.
		/// </summary>
		public dynamic CreateItem(OlItemType ItemType) => throw new COMException("No item can be created.");
		public Explorer ActiveExplorer() => null;

		private class ExplorersClass : Explorers
		{
			public event ExplorersEvents_NewExplorerEventHandler NewExplorer { add { } remove { } }
			public IEnumerator GetEnumerator() => Array.Empty<Explorer>().GetEnumerator();
		}

		private class InspectorsClass : Inspectors
		{
			public event InspectorsEvents_NewInspectorEventHandler NewInspector { add { } remove { } }
			public IEnumerator GetEnumerator() => Array.Empty<Inspector>().GetEnumerator();
		}

		private class NameSpaceClass : NameSpace
		{
			public NameSpaceClass(Application application) => Application = application;

			public Application Application { get; }
			public Accounts Accounts { get; } = new AccountsClass();
			/// <summary>
			/// DefaultStore and CurrentUser are null here, so reading any member of either throws a
			/// NullReferenceException. Outlook with a loaded profile returns the default store and
			/// the signed-in user.
			/// </summary>
			public Store DefaultStore => null;
			public Recipient CurrentUser => null;
			/// <summary>
			/// MAPIOBJECT is null, so a Redemption RDOSession given this value keeps LoggedOn
			/// false. Outlook hands back the session's MAPI object here.
			/// </summary>
			public dynamic MAPIOBJECT => null;
			public dynamic GetAddressEntryFromID(string ID) => throw new COMException("No address entry has that id.");
			public MAPIFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore) => throw new COMException("No folder has that id.");
			public dynamic GetItemFromID(string EntryIDItem, object EntryIDStore) => throw new COMException("No item has that id.");
			public dynamic OpenSharedItem(string Path) => throw new COMException("The item could not be opened.");
		}

		private class AccountsClass : Accounts
		{
			public int Count => 0;
			public IEnumerator GetEnumerator() => Array.Empty<Account>().GetEnumerator();
		}
	}
}
