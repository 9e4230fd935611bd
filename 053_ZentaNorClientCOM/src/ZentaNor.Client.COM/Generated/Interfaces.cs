/*
 * Declares the contracts a COM client and the managed side use to drive document-management
 * dialogs and operations, and the data shapes that come back from them. The COM-visible interfaces
 * are dispatch-only: each has a fixed Guid and explicit DispIds, so late-bound callers such as
 * scripts or VBA can reach them. For several features there is a matching set of interfaces: a COM
 * interface, an Events sink interface, an Impl interface that adds a .NET event, and a Proxy
 * interface for managed callers that carries Journal attributes. Operations are split into a call
 * that takes a trailing raiseEvent flag and a separate Check...Result method that returns a result
 * object, so the result can be picked up by event or by a later call.
 */
namespace ZentaNor.Client.COM.Interfaces
{
    using ZentaNor.Client.COM.Helpers;
    using ZentaNor.Client.COM.Infrastructure;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    


    /// <summary>
    /// Managed-only contract with no COM attributes, so COM clients cannot bind to it directly.
    /// Each Show or Validate call pairs with a Check...Result method and with an event of its own,
    /// and SetAuthorizationContext sits alongside them. Unlike the later proxy versions, the window
    /// handle here is a nullable IntPtr rather than an object.
    /// </summary>
    public interface IContainersDialogProxy3
    {
        event MultipleSelectionDialogEventHandler MultipleSelectionDialogResultEvent;

        event ValidateContainersForSavingEventHandler ValidateContainersForSavingResultEvent;

        void SetAuthorizationContext(ZentaNor.Client.COM.Interfaces.IAuthorizationContext context);
        ZentaNor.Client.COM.Interfaces.IMultipleSelectionDialogResult CheckMultipleSelectionDialogResult();
        /// <summary>
        /// Only the method and the cabinet, profile-attributes and parent-window parameters carry
        /// Journal names. notSelectableContainers and filterByCabinets are passed unlabelled, so
        /// anything that reads these attributes sees only the labelled values. The optional
        /// parameters mean C# callers can stop after filterByCabinets. raiseEvent stays last so
        /// that it can be left at its default of true.
        /// </summary>
        [JournalMethod()]
        void ShowMultipleSelectionDialog([JournalParameter(Name = "cabinet")] string cabinetToNavigateId, ZentaNor.Client.COM.Interfaces.IIntegerCollection notSelectableContainers, ZentaNor.Client.COM.Interfaces.IStringCollection filterByCabinets, [JournalParameter(Name = "get profile attributes")] bool getCabinetProfileAttributes = false, string title = "Select location", string mainButtonCaption = "Ok", [JournalParameter(Name = "parent window")] IntPtr? parentWindowHandle = null, bool raiseEvent = true);
        /// <summary>
        /// Returns the result object for ValidateContainersForSaving, the companion to
        /// ValidateContainersForSavingResultEvent for callers that check instead of subscribing.
        /// </summary>
        ZentaNor.Client.COM.Interfaces.IValidateContainersForSavingResult CheckValidateContainersForSavingResult();
        [JournalMethod()]
        void ValidateContainersForSaving(ZentaNor.Client.COM.Interfaces.ILocationInfoCollection locations, [JournalParameter(Name = "use cabinet profile")] bool useCabinetProfile, string dialogTitle = "Save", string mainButtonCaption = "Ok", [JournalParameter(Name = "parent window")] IntPtr? parentWindowHandle = null, bool raiseEvent = true);
    }

    /// <summary>
    /// Second-generation container dialog contract. Its members carry a 2 suffix so that they can
    /// live beside the Proxy3 members on one implementing class without clashing. It adds the
    /// extended selection dialog and drops the Journal attributes.
    /// </summary>
    public interface IContainersDialogProxy4
    {
        event MultipleSelectionDialogEventHandler MultipleSelectionDialog2ResultEvent;

        event ExtendedContainerSelectionResultEventHandler ExtendedContainerSelection2ResultEvent;

        void SetAuthorizationContext(ZentaNor.Client.COM.Interfaces.IAuthorizationContext context);
        /// <summary>
        /// Differs from the Proxy3 method in three ways: the window handle is an untyped object,
        /// hideCollabSpaces is added before raiseEvent, and the default title is plural. Positional
        /// callers must count parameters carefully because of the inserted flag.
        /// </summary>
        void ShowMultipleSelectionDialog2(string cabinetToNavigateId, ZentaNor.Client.COM.Interfaces.IIntegerCollection notSelectableContainers, ZentaNor.Client.COM.Interfaces.IStringCollection filterByCabinets, bool getCabinetProfileAttributes = false, string title = "Select locations", string mainButtonCaption = "Ok", object parentWindowHandle = null, bool hideCollabSpaces = false, bool raiseEvent = true);
        ZentaNor.Client.COM.Interfaces.IMultipleSelectionDialogResult CheckMultipleSelectionDialogResult2();
        /// <summary>
        /// Twelve parameters, eleven of them optional. Only dialogTitle and selectButtonCaption are
        /// required, and named arguments are the practical way to set a single late flag.
        /// </summary>
        void ShowExtendedContainerSelectionDialog2(string dialogTitle, string selectButtonCaption, string cabinetId = null, ZentaNor.Client.COM.Interfaces.IProfileAttributesCollection attributes = null, bool allowCabinetSelection = true, bool showFileNameEditor = false, string initialFileName = null, string initialNavigationPath = null, bool showProfileAttributes = true, object parentWindowHandle = null, bool hideCollabSpaces = false, bool raiseEvent = true);
        ZentaNor.Client.COM.Interfaces.IExtendedContainerSelectionResult CheckExtendedContainerSelectionDialogResult2();
    }

    /// <summary>
    /// Third extended-selection revision. It keeps the Proxy4 parameter list and inserts
    /// loadEmailProfileAttributes just before raiseEvent, so a positional call written for version
    /// 2 would bind its raiseEvent value to the new flag instead.
    /// </summary>
    public interface IContainersDialogProxy5
    {
        event ExtendedContainerSelectionResultEventHandler ExtendedContainerSelection3ResultEvent;

        void SetAuthorizationContext(ZentaNor.Client.COM.Interfaces.IAuthorizationContext context);

        /// <summary>
        /// The suffixes on the method, the check method and the event are all 3. This keeps them
        /// separate from the version 2 and version 4 members when one class implements several
        /// proxy interfaces.
        /// </summary>
        void ShowExtendedContainerSelectionDialog3(string dialogTitle, string selectButtonCaption, string cabinetId = null, ZentaNor.Client.COM.Interfaces.IProfileAttributesCollection attributes = null, bool allowCabinetSelection = true, bool showFileNameEditor = false, string initialFileName = null, string initialNavigationPath = null, bool showProfileAttributes = true, object parentWindowHandle = null, bool hideCollabSpaces = false, bool loadEmailProfileAttributes = false, bool raiseEvent = true);
        ZentaNor.Client.COM.Interfaces.IExtendedContainerSelectionResult CheckExtendedContainerSelectionDialogResult3();
    }

    /// <summary>
    /// Fourth extended-selection revision. Where version 3 has the bool showProfileAttributes, this
    /// version takes an IBrowseCabinetsCollection named cabinetsToShow, so positional arguments at
    /// that slot no longer line up between the two.
    /// </summary>
    public interface IContainersDialogProxy6
    {
        event ExtendedContainerSelectionResultEventHandler ExtendedContainerSelection4ResultEvent;

        void SetAuthorizationContext(ZentaNor.Client.COM.Interfaces.IAuthorizationContext context);

        /// <summary>
        /// cabinetsToShow defaults to null, like the other optional reference parameters. The
        /// parent window handle is also typed as object, which matches the COM-facing style rather
        /// than the nullable IntPtr used in Proxy3.
        /// </summary>
        void ShowExtendedContainerSelectionDialog4(string dialogTitle, string selectButtonCaption, string cabinetId = null, ZentaNor.Client.COM.Interfaces.IProfileAttributesCollection attributes = null, bool allowCabinetSelection = true, bool showFileNameEditor = false, string initialFileName = null, string initialNavigationPath = null, ZentaNor.Client.COM.Interfaces.IBrowseCabinetsCollection cabinetsToShow = null, object parentWindowHandle = null, bool hideCollabSpaces = false, bool loadEmailProfileAttributes = false, bool raiseEvent = true);
        ZentaNor.Client.COM.Interfaces.IExtendedContainerSelectionResult CheckExtendedContainerSelectionDialogResult4();
    }

    /// <summary>
    /// Dispatch-only COM view of rule lookup. Its Guid and DispId 1 are what clients bind to, and
    /// changing either breaks existing late-bound callers that cached them.
    /// </summary>
    [ComVisible(true)]
    [Guid("DED113B1-8665-45E2-B797-3D4C62507742")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDataLossPrevention
    {

        [DispId(1)]
        ZentaNor.Client.COM.Interfaces.IDlpRules GetRules(string documentId);
    }

    /// <summary>
    /// Managed counterpart of IDataLossPrevention with the same signature. The only addition is the
    /// Journal labelling, which records documentId under the name "doc id".
    /// </summary>
    public interface IDataLossPreventionProxy
    {
        [JournalMethod()]
        ZentaNor.Client.COM.Interfaces.IDlpRules GetRules([JournalParameter(Name = "doc id")] string documentId);
    }

    /// <summary>
    /// Result shape for a deleted-shell check. It has read-only properties for COM clients, and the
    /// managed code fills it through InitializeResult.
    /// </summary>
    [ComVisible(true)]
    [Guid("AC88D90B-D2C7-4696-8739-4EA9E14F2F7B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDeletedShellResult
    {

        [DispId(1)]
        bool ResultReady
        {
            get;
        }

        [DispId(2)]
        int Result
        {
            get;
        }

        [DispId(3)]
        bool IsDeletedShellOccured
        {
            get;
        }

        /// <summary>
        /// ComVisible(false) hides this initializer from COM type information, so script clients
        /// see only the three read-only properties. Only managed code can populate the object, from
        /// an ExtensibilityResult and the flag.
        /// </summary>
        [ComVisible(false)]
        void InitializeResult(ExtensibilityResult result, bool isDeletedShellOccured);
    }

    /// <summary>
    /// Flag set returned by GetRules. It has eleven read/write bools with DispIds 1 to 11 in
    /// declaration order. New flags have to take new DispIds rather than renumbering the existing
    /// ones, or clients bound by DispId will read the wrong flag.
    /// </summary>
    [ComVisible(true)]
    [Guid("CF8D64BD-D017-459D-9748-9D01A449F52F")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDlpRules
    {

        [DispId(1)]
        bool AttachDocument
        {
            get;
            set;
        }

        [DispId(2)]
        bool CollabSpaces
        {
            get;
            set;
        }

        [DispId(3)]
        bool CopyDocument
        {
            get;
            set;
        }

        [DispId(4)]
        bool DeliverSecureLink
        {
            get;
            set;
        }

        [DispId(5)]
        bool DownloadDocument
        {
            get;
            set;
        }

        [DispId(6)]
        bool Echoing
        {
            get;
            set;
        }

        [DispId(7)]
        bool ModifyAvvess
        {
            get;
            set;
        }

        [DispId(8)]
        bool MoveDocument
        {
            get;
            set;
        }

        [DispId(9)]
        bool NdSync
        {
            get;
            set;
        }

        [DispId(10)]
        bool OfficeOnline
        {
            get;
            set;
        }

        [DispId(11)]
        bool PrintDocument
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Plain read/write data carrier exposed to COM. All four properties are strings.
    /// </summary>
    [ComVisible(true)]
    [Guid("957E822E-BFD3-410E-B30B-6F9656B68640")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentAttachmentInfo
    {

        [DispId(1)]
        string DocumentId
        {
            get;
            set;
        }

        [DispId(2)]
        string Name
        {
            get;
            set;
        }

        [DispId(3)]
        string Description
        {
            get;
            set;
        }

        [DispId(4)]
        string AttachmentType
        {
            get;
            set;
        }
    }

    /// <summary>
    /// COM collection shape. DispId -4 is DISPID_NEWENUM, which lets VBScript and VBA iterate with
    /// For Each. DispId 0 is DISPID_VALUE, which makes the indexer the default member, so coll(i)
    /// works without naming it. The new modifier re-declares the IEnumerable method so that it can
    /// carry the DispId.
    /// </summary>
    [ComVisible(true)]
    [Guid("889C06E8-1023-45E5-A812-ECFF4E0050EC")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentAttachmentInfoCollection : IEnumerable
    {

        [DispId(-4)]
        new IEnumerator GetEnumerator();

        [DispId(0)]
        ZentaNor.Client.COM.Interfaces.IDocumentAttachmentInfo this[int key]
        {
            get;
        }

        [DispId(1)]
        int Count
        {
            get;
        }
    }

    /// <summary>
    /// Lower-case Guid literals are accepted exactly like upper-case ones. The attachment
    /// operations combine immediate calls (GetLocalDocumentAttachmentInfo, SetAttachmentState) with
    /// one asynchronous pair: CloseDocumentAttachment and CheckCloseDocumentAttachmentResult.
    /// </summary>
    [ComVisible(true)]
    [Guid("7def7f6d-ed71-492d-a1a8-b4d907770046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentAttachmentOperations
    {

        [DispId(1)]
        void SetAuthorizationContext(ZentaNor.Client.COM.Interfaces.IAuthorizationContext context);

        [DispId(2)]
        ZentaNor.Client.COM.Interfaces.IDocumentAttachmentInfo GetLocalDocumentAttachmentInfo(string fullFileName);

        [DispId(3)]
        ZentaNor.Client.COM.Interfaces.ICloseDocumentAttachmentResult CheckCloseDocumentAttachmentResult();

        [DispId(4)]
        void CloseDocumentAttachment(string fullFileName, bool raiseEvent = true);

        /// <summary>
        /// state is a raw int, so COM callers pass a number with no enum type to validate it
        /// against the values the implementation accepts.
        /// </summary>
        [DispId(5)]
        void SetAttachmentState(string fullFileName, int state);
    }

    /// <summary>
    /// Outgoing sink interface for COM clients. Its DispId 1 method mirrors the .NET
    /// CloseDocumentAttachmentResultEvent and takes a sender plus a COM-visible argument object.
    /// </summary>
    [ComVisible(true)]
    [Guid("661a5aab-c018-4d5b-b78d-3de1a0e33ff5")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentAttachmentOperationsEvents
    {

        [DispId(1)]
        void CloseDocumentAttachmentResultEvent(object sender, ZentaNor.Client.COM.Interfaces.ICloseDocumentAttachmentResultEventArg arg);
    }

    /// <summary>
    /// Joins the COM method set with a .NET event. Because it is not marked ComVisible, the event
    /// is reached by COM clients only through the separate Events sink interface.
    /// </summary>
    public interface IDocumentAttachmentOperationsImpl : IDocumentAttachmentOperations
    {
        event CloseDocumentAttachmentResultEventHandler CloseDocumentAttachmentResultEvent;
    }

    /// <summary>
    /// Repeats every IDocumentAttachmentOperationsImpl member without inheriting from it.
    /// Signatures have to be kept in step by hand when either side changes.
    /// </summary>
    public interface IDocumentAttachmentOperationsProxy
    {
        event CloseDocumentAttachmentResultEventHandler CloseDocumentAttachmentResultEvent;

        void SetAuthorizationContext(ZentaNor.Client.COM.Interfaces.IAuthorizationContext context);
        ZentaNor.Client.COM.Interfaces.IDocumentAttachmentInfo GetLocalDocumentAttachmentInfo(string fullFileName);
        ZentaNor.Client.COM.Interfaces.ICloseDocumentAttachmentResult CheckCloseDocumentAttachmentResult();
        /// <summary>
        /// Only the file path gets a Journal name. raiseEvent is not labelled.
        /// </summary>
        [JournalMethod()]
        void CloseDocumentAttachment([JournalParameter(Name = "file")] string fullFileName, bool raiseEvent = true);
        void SetAttachmentState(string fullFileName, int state);
    }

    /// <summary>
    /// COM entry for the backup dialog. A caller sets the authorization context, calls Show, and
    /// then reads CheckResult or handles DocumentBackupDialogResultEvent.
    /// </summary>
    [ComVisible(true)]
    [Guid("5815FE09-5C1E-4137-9262-033F47A9BFEC")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentBackupDialog
    {

        [DispId(1)]
        void SetAuthorizationContext(ZentaNor.Client.COM.Interfaces.IAuthorizationContext context);

        [DispId(2)]
        ZentaNor.Client.COM.Interfaces.IDocumentBackupDialogResult CheckResult();

        /// <summary>
        /// version defaults to 0. parentWindowHandle is an object here, whereas the managed proxy
        /// takes a nullable IntPtr for the same slot.
        /// </summary>
        [DispId(3)]
        void Show(string backupFilePath, string documentName, int version = 0, object parentWindowHandle = null, bool raiseEvent = true);
    }

    /// <summary>
    /// Sink interface that COM clients implement or connect to in order to receive the backup
    /// result as a call with sender and argument.
    /// </summary>
    [ComVisible(true)]
    [Guid("92E2B51F-42BF-4EB3-BE05-B8E14B83EA0F")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentBackupDialogEvents
    {

        [DispId(1)]
        void DocumentBackupDialogResultEvent(object sender, ZentaNor.Client.COM.Interfaces.IDocumentBackupDialogResultEventArg arg);
    }

    /// <summary>
    /// The .NET event uses BackupDialogResultEventHandler, while the COM sink method is named
    /// DocumentBackupDialogResultEvent.
    /// </summary>
    public interface IDocumentBackupDialogImpl : IDocumentBackupDialog
    {
        event BackupDialogResultEventHandler DocumentBackupDialogResultEvent;
    }

    /// <summary>
    /// Managed view of the backup dialog. Every Show parameter except raiseEvent carries a Journal
    /// name.
    /// </summary>
    public interface IDocumentBackupDialogProxy
    {
        event BackupDialogResultEventHandler DocumentBackupDialogResultEvent;

        void SetAuthorizationContext(ZentaNor.Client.COM.Interfaces.IAuthorizationContext context);
        ZentaNor.Client.COM.Interfaces.IDocumentBackupDialogResult CheckResult();
        [JournalMethod()]
        void Show([JournalParameter(Name = "file")] string backupFilePath, [JournalParameter(Name = "document name")] string documentName, [JournalParameter(Name = "doc version")] int version = 0, [JournalParameter(Name = "parent window")] IntPtr? parentWindowHandle = null, bool raiseEvent = true);
    }

    /// <summary>
    /// Returned by CheckResult. It adds the chosen BackupFilePath to the ResultReady/Result pair,
    /// and InitializeResult is again hidden from COM.
    /// </summary>
    [ComVisible(true)]
    [Guid("0505C18C-A00C-42A9-897A-0CC800855E00")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentBackupDialogResult
    {

        [DispId(1)]
        bool ResultReady
        {
            get;
        }

        [DispId(2)]
        int Result
        {
            get;
        }

        [DispId(3)]
        string BackupFilePath
        {
            get;
        }

        [ComVisible(false)]
        void InitializeResult(ExtensibilityResult result, string backupFilePath);
    }

    /// <summary>
    /// Event payload version of the backup result. It has the same Result and path as
    /// IDocumentBackupDialogResult but no ResultReady, since the object is delivered with the
    /// event.
    /// </summary>
    [ComVisible(true)]
    [Guid("F3C25916-133B-4BFF-AC58-5F762C580738")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentBackupDialogResultEventArg
    {

        [DispId(1)]
        int Result
        {
            get;
        }

        [DispId(2)]
        string BackupFilePath
        {
            get;
        }
    }

    /// <summary>
    /// Deleted-shell dialog contract. Show takes only a window handle and the event flag, so
    /// everything else comes from the object's own state and its authorization context.
    /// </summary>
    [ComVisible(true)]
    [Guid("186D7857-A256-44E5-B628-86F8956C65A5")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentDeletedShellDialog
    {

        [DispId(1)]
        void SetAuthorizationContext(ZentaNor.Client.COM.Interfaces.IAuthorizationContext context);

        [DispId(2)]
        ZentaNor.Client.COM.Interfaces.IDocumentDeletedShellDialogResult CheckResult();

        [DispId(3)]
        void Show(object parentWindowHandle = null, bool raiseEvent = true);
    }

    [ComVisible(true)]
    [Guid("4DA83EAB-8B46-41EF-BC35-ED5DBD8E58CD")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentDeletedShellDialogEvents
    {

        [DispId(1)]
        void DocumentDeletedShellDialogResultEvent(object sender, ZentaNor.Client.COM.Interfaces.IDocumentDeletedShellDialogResultEventArg arg);
    }

    /// <summary>
    /// The Impl event is named DeletedShellDialogResultEvent, and the Proxy event uses the same
    /// name.
    /// </summary>
    public interface IDocumentDeletedShellDialogImpl : IDocumentDeletedShellDialog
    {
        event DocumentDeletedShellDialogResultEventHandler DeletedShellDialogResultEvent;
    }

    public interface IDocumentDeletedShellDialogProxy
    {
        event DocumentDeletedShellDialogResultEventHandler DeletedShellDialogResultEvent;

        void SetAuthorizationContext(ZentaNor.Client.COM.Interfaces.IAuthorizationContext context);
        ZentaNor.Client.COM.Interfaces.IDocumentDeletedShellDialogResult CheckResult();
        [JournalMethod()]
        void Show([JournalParameter(Name = "parent window")] IntPtr? parentWindowHandle = null, bool raiseEvent = true);
    }

    /// <summary>
    /// Minimal result with only readiness and an int outcome. InitializeResult takes just the
    /// ExtensibilityResult.
    /// </summary>
    [ComVisible(true)]
    [Guid("EA7A355A-B644-4FD3-A423-EE88DB622B20")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentDeletedShellDialogResult
    {

        [DispId(1)]
        bool ResultReady
        {
            get;
        }

        [DispId(2)]
        int Result
        {
            get;
        }

        [ComVisible(false)]
        void InitializeResult(ExtensibilityResult result);
    }

    /// <summary>
    /// Event-side payload carrying only the int Result.
    /// </summary>
    [ComVisible(true)]
    [Guid("9168951D-902C-432B-A9BD-C239B81DDEA3")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentDeletedShellDialogResultEventArg
    {

        [DispId(1)]
        int Result
        {
            get;
        }
    }

    /// <summary>
    /// Event payload matching IDeletedShellResult minus ResultReady. It pairs the outcome with the
    /// IsDeletedShellOccured flag.
    /// </summary>
    [ComVisible(true)]
    [Guid("E9DB2ECA-2AED-47F7-9959-5F36C5B3EDCC")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentDeletedShellEventArg
    {

        [DispId(1)]
        int Result
        {
            get;
        }

        [DispId(2)]
        bool IsDeletedShellOccured
        {
            get;
        }
    }

    /// <summary>
    /// Import event payload. It pairs the outcome with the local file name and the
    /// IImportDocumentRequest that was submitted.
    /// </summary>
    [ComVisible(true)]
    [Guid("95037F4F-54FA-4398-A001-B91BA0C56B38")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentImportedEventArg
    {

        [DispId(1)]
        int Result
        {
            get;
        }

        [DispId(2)]
        string LocalFileName
        {
            get;
        }

        [DispId(3)]
        ZentaNor.Client.COM.Interfaces.IImportDocumentRequest ImportRequest
        {
            get;
        }
    }

    /// <summary>
    /// Same DispIds 1 to 3 as IDocumentImportedEventArg. Only the ImportRequest type changes to
    /// IImportDocumentRequest2, which gives it a separate Guid and a separate contract.
    /// </summary>
    [ComVisible(true)]
    [Guid("D46F2228-41B4-4D39-85C0-01A8E58B68AB")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentImportedEventArg3
    {

        [DispId(1)]
        int Result
        {
            get;
        }

        [DispId(2)]
        string LocalFileName
        {
            get;
        }

        [DispId(3)]
        ZentaNor.Client.COM.Interfaces.IImportDocumentRequest2 ImportRequest
        {
            get;
        }
    }

    /// <summary>
    /// Base document descriptor. IDocumentInfo2 and IDocumentInfo3 copy these eight members with
    /// identical DispIds rather than inheriting them.
    /// </summary>
    [ComVisible(true)]
    [Guid("F9F21157-C2D9-4B29-9DA2-B5570594703A")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentInfo
    {

        [DispId(1)]
        string Identifier
        {
            get;
            set;
        }

        [DispId(2)]
        string Cabinet
        {
            get;
            set;
        }

        [DispId(3)]
        int Version
        {
            get;
            set;
        }

        [DispId(4)]
        string FileName
        {
            get;
            set;
        }

        /// <summary>
        /// DateTime crosses IDispatch as an OLE Automation DATE, which is how script clients
        /// receive this value.
        /// </summary>
        [DispId(5)]
        DateTime LastModified
        {
            get;
            set;
        }

        [DispId(6)]
        string CreatedBy
        {
            get;
            set;
        }

        [DispId(7)]
        ZentaNor.Client.COM.Interfaces.IProfileAttributesCollection ProfileAttributes
        {
            get;
            set;
        }

        [DispId(8)]
        bool IsOfficialVersion
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Adds CabinetName at DispId 9 to the eight members of IDocumentInfo.
    /// </summary>
    [ComVisible(true)]
    [Guid("9E3656F7-D576-466E-84CA-3029071F0368")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentInfo2
    {

        [DispId(1)]
        string Identifier
        {
            get;
            set;
        }

        [DispId(2)]
        string Cabinet
        {
            get;
            set;
        }

        [DispId(3)]
        int Version
        {
            get;
            set;
        }

        [DispId(4)]
        string FileName
        {
            get;
            set;
        }

        [DispId(5)]
        DateTime LastModified
        {
            get;
            set;
        }

        [DispId(6)]
        string CreatedBy
        {
            get;
            set;
        }

        [DispId(7)]
        ZentaNor.Client.COM.Interfaces.IProfileAttributesCollection ProfileAttributes
        {
            get;
            set;
        }

        [DispId(8)]
        bool IsOfficialVersion
        {
            get;
            set;
        }

        [DispId(9)]
        string CabinetName
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Adds VersionLabel at DispId 10 on top of IDocumentInfo2, so the DispIds run without gaps
    /// from 1 to 10.
    /// </summary>
    [ComVisible(true)]
    [Guid("FBDE1185-F101-42AB-AF5F-924483A1C616")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentInfo3
    {

        [DispId(1)]
        string Identifier
        {
            get;
            set;
        }

        [DispId(2)]
        string Cabinet
        {
            get;
            set;
        }

        [DispId(3)]
        int Version
        {
            get;
            set;
        }

        [DispId(4)]
        string FileName
        {
            get;
            set;
        }

        [DispId(5)]
        DateTime LastModified
        {
            get;
            set;
        }

        [DispId(6)]
        string CreatedBy
        {
            get;
            set;
        }

        [DispId(7)]
        ZentaNor.Client.COM.Interfaces.IProfileAttributesCollection ProfileAttributes
        {
            get;
            set;
        }

        [DispId(8)]
        bool IsOfficialVersion
        {
            get;
            set;
        }

        [DispId(9)]
        string CabinetName
        {
            get;
            set;
        }

        [DispId(10)]
        string VersionLabel
        {
            get;
            set;
        }
    }

    /// <summary>
    /// The indexer returns the base IDocumentInfo, so items are typed to the first descriptor
    /// version even when newer members exist.
    /// </summary>
    [ComVisible(true)]
    [Guid("A89060FB-C966-45DE-B846-CBD4009D885E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentInfoCollection : IEnumerable
    {

        [DispId(-4)]
        new IEnumerator GetEnumerator();

        [DispId(0)]
        ZentaNor.Client.COM.Interfaces.IDocumentInfo this[int key]
        {
            get;
        }

        [DispId(1)]
        int Count
        {
            get;
        }
    }

    /// <summary>
    /// Request data for uploading a new version. It names the local file, the target document and
    /// whether to mark the upload official.
    /// </summary>
    [ComVisible(true)]
    [Guid("241DD2FD-303F-42FC-985B-5CA8D8A747C5")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentNewVersionUploadDto
    {

        [DispId(1)]
        string LocalDocumentPath
        {
            get;
            set;
        }

        [DispId(2)]
        string DocumentId
        {
            get;
            set;
        }

        [DispId(3)]
        bool MakeOfficial
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Upload-finished event payload. FailureReason is a separate int next to Result, and the
    /// original request is echoed back for matching.
    /// </summary>
    [ComVisible(true)]
    [Guid("6B88514C-2CBE-4498-A887-6893BC37F840")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentNewVersionUploadFinishedEventArg
    {

        [DispId(1)]
        int Result
        {
            get;
        }

        [DispId(2)]
        int FailureReason
        {
            get;
        }

        [DispId(3)]
        string LocalFilePath
        {
            get;
        }

        [DispId(4)]
        ZentaNor.Client.COM.Interfaces.IDocumentNewVersionUploadDto DocumentNewVersionUploadRequest
        {
            get;
        }
    }

    /// <summary>
    /// Has the same four members and DispIds as the upload event argument. This lets the polling
    /// and event paths report identical data.
    /// </summary>
    [ComVisible(true)]
    [Guid("58B5A42B-36AC-44D9-AF66-6C24098E2787")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentNewVersionUploadResult
    {

        [DispId(1)]
        int Result
        {
            get;
        }

        [DispId(2)]
        int FailureReason
        {
            get;
        }

        [DispId(3)]
        string LocalFilePath
        {
            get;
        }

        [DispId(4)]
        ZentaNor.Client.COM.Interfaces.IDocumentNewVersionUploadDto DocumentNewVersionUploadRequest
        {
            get;
        }
    }

    /// <summary>
    /// First open-dialog contract. Open, Select and OpenAsReadonly share the
    /// CheckResult/CheckSelectResult readers, with Select reporting through its own result type.
    /// </summary>
    [ComVisible(true)]
    [Guid("67653899-6B1B-444A-9FC6-525631E960BD")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentOpenDialog
    {

        [DispId(1)]
        void SetAuthorizationContext(ZentaNor.Client.COM.Interfaces.IAuthorizationContext context);

        [DispId(2)]
        ZentaNor.Client.COM.Interfaces.IOpenResultsCollection CheckResult();

        [DispId(3)]
        ZentaNor.Client.COM.Interfaces.ISelectResult CheckSelectResult();

        /// <summary>
        /// Every parameter is optional. doNotShowActivity comes after raiseEvent, so a positional
        /// call setting it must also supply raiseEvent.
        /// </summary>
        [DispId(4)]
        void Open(string navigationPath = null, string fileTypes = null, bool showBrowseLocal = false, bool allowMultiSelection = false, object parentWindowHandle = null, bool raiseEvent = true, bool doNotShowActivity = false);

        [DispId(5)]
        void Select(string dialogTitle, string selectButtonCaption, string fileTypes, bool allowMultiSelection = false, object parentWindowHandle = null, bool raiseEvent = true, bool doNotShowActivity = false);

        [DispId(6)]
        void OpenAsReadonly(string navigationPath = null, string dialogTitle = null, string fileTypes = null, bool showBrowseLocal = false, bool allowMultiSelection = false, object parentWindowHandle = null, bool raiseEvent = true, bool doNotShowActivity = false);
    }

    /// <summary>
    /// Duplicates IDocumentOpenDialog at DispIds 1 to 6 and appends read-only PDF opening at 7 and
    /// 8. Clients bound to the first interface keep their DispIds.
    /// </summary>
    [ComVisible(true)]
    [Guid("964C494C-2438-4C7E-ADEC-D8BE6A059458")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentOpenDialog2
    {

        [DispId(1)]
        void SetAuthorizationContext(ZentaNor.Client.COM.Interfaces.IAuthorizationContext context);

        [DispId(2)]
        ZentaNor.Client.COM.Interfaces.IOpenResultsCollection CheckResult();

        [DispId(3)]
        ZentaNor.Client.COM.Interfaces.ISelectResult CheckSelectResult();

        [DispId(4)]
        void Open(string navigationPath = null, string fileTypes = null, bool showBrowseLocal = false, bool allowMultiSelection = false, object parentWindowHandle = null, bool raiseEvent = true, bool doNotShowActivity = false);

        [DispId(5)]
        void Select(string dialogTitle, string selectButtonCaption, string fileTypes, bool allowMultiSelection = false, object parentWindowHandle = null, bool raiseEvent = true, bool doNotShowActivity = false);

        [DispId(6)]
        void OpenAsReadonly(string navigationPath = null, string dialogTitle = null, string fileTypes = null, bool showBrowseLocal = false, bool allowMultiSelection = false, object parentWindowHandle = null, bool raiseEvent = true, bool doNotShowActivity = false);

        /// <summary>
        /// Separate reader for the OpenReadOnlyPdf outcome. It returns the same collection type as
        /// CheckResult.
        /// </summary>
        [DispId(7)]
        ZentaNor.Client.COM.Interfaces.IOpenResultsCollection CheckOpenReadOnlyPdfResult();

        [DispId(8)]
        void OpenReadOnlyPdf(string navigationPath = null, string dialogTitle = null, string fileTypes = null, bool showBrowseLocal = false, bool allowMultiSelection = false, object parentWindowHandle = null, bool raiseEvent = true, bool doNotShowActivity = false);
    }

    /// <summary>
    /// COM sink for the open dialog. Open results arrive as IProcessDocumentEventArg and selections
    /// arrive as ISelectEventArg.
    /// </summary>
    [ComVisible(true)]
    [Guid("65221340-1C7F-4FB6-8427-3E3BB1EC6176")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentOpenDialogEvents
    {

        [DispId(1)]
        void OpenResultEvent(object sender, ZentaNor.Client.COM.Interfaces.IProcessDocumentEventArg arg);

        [DispId(2)]
        void SelectResultEvent(object sender, ZentaNor.Client.COM.Interfaces.ISelectEventArg arg);
    }

    [ComVisible(true)]
    [Guid("D72A3B48-714A-42A9-B785-2D9538D6CF59")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentOpenDialogEvents2
    {

        [DispId(1)]
        void OpenResultEvent(object sender, ZentaNor.Client.COM.Interfaces.IProcessDocumentEventArg arg);

        [DispId(2)]
        void SelectResultEvent(object sender, ZentaNor.Client.COM.Interfaces.ISelectEventArg arg);

        /// <summary>
        /// Extends the sink with the read-only PDF result at DispId 3 and keeps DispIds 1 and 2
        /// identical to IDocumentOpenDialogEvents.
        /// </summary>
        [DispId(3)]
        void OpenReadOnlyPdfResultEvent(object sender, ZentaNor.Client.COM.Interfaces.IProcessDocumentEventArg arg);
    }
}
