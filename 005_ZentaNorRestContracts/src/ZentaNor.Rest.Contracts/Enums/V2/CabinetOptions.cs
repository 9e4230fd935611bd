using System;
using System.Linq;

namespace ZentaNor.Rest.Contracts.Enums.V2
{
    /// <summary>
    /// Backed by ulong so bits 32 and 33 fit. Bits 0–30 use int shifts, which is exact:
    /// AllTopFoldersAdminOnly is 1 &lt;&lt; 30 = 1,073,741,824. A new bit at 32 or above must be
    /// written 1ul &lt;&lt; n. As an int, 1 &lt;&lt; 32 gives 1 because the shift count is taken
    /// modulo 32, and that would silently reuse the SharedTopFoldersAdminOnly bit. Values combine
    /// by OR, e.g. AutoFolder | InheritACL = 2 + 16 = 18. FilingOptionBit1 (4096) and
    /// FilingOptionBit2 (8192) are separate bits and can be set together.
    /// </summary>
    [Flags]
    public enum CabinetOptions : ulong
    {
        /// <summary>
        /// Zero means no option is set. HasFlag(None) is true for every value, so test each option
        /// by its own bit.
        /// </summary>
        None=0,
        /// <summary>
        /// SharedTopFoldersAdminOnly is meant to control the admin permission.  
        /// When this bit is ON, only an Admin, or an Admin with WSM rights can 
        /// create a shared top-level folder, assign an ACL to an existing shared 
        /// top-level folder or convert/transfer an existing top-level folder to 
        /// become a shared top-level folder.
        /// </summary>
        SharedTopFoldersAdminOnly = (1 << 0),
        /// <summary>
        /// When ON, every top-level folder in the cabinet will have an “Autofile” 
        /// property namely CABINET_KEY-FOLDER_NAME.  The value of the property 
        /// matches the key of a document intended to be filed in that folder.
        /// </summary>
        AutoFolder = (1 << 1),
        /// <summary>
        /// When on, ONLY the administrator (with HAS DELETE DOCUMENT RIGHTS) can
        /// delete documents and folders.
        /// </summary>
        DeleteAdminOnly =(1 << 2),
        /// <summary>
        /// When on, all documents originally in this cabinet are not subject to full 
        /// text indexing.
        /// </summary>
        NoFulltextIndexing = (1 << 3),
        /// <summary>
        /// When on, any subfolder, when created, will have the same set of ACL as 
        /// that for the top-level folder containing the subfolder.
        /// </summary>
        InheritACL = (1 << 4),
        /// <summary>
        /// When SharedTopFoldersAdminOnly and FOLDER_ADMIN_ONLY are ON, the 
        /// first-level top folder will be the shared folder and only an administrator (or 
        /// a WSM administrator) can assign ACLs to that top folder.
        /// </summary>
        ForceEntry = (1 << 5),
        /// <summary>
        /// When on, ALL documents in the cabinet will be visible in NDSync.
        /// </summary>
        NdSyncDelete = (1 << 6),
        /// <summary>
        /// (Future) When on. ForceSave is activated. Upon save of any document in 
        /// this enabled cabinet, even if ForceSave is turned off in the users cabinet, 
        /// they will be forced to save a new version regardless.
        /// </summary>
        ForceNewOnly = (1 << 7),
        /// <summary>
        /// When on, prohibits the external user from creating a new document directly 
        /// in the ZentaNor.
        /// </summary>
        RestrictExtCreate = (1 << 8),
        /// <summary>
        /// When on, the cabinet is enabled for Workspace.
        /// </summary>
        WorkspaceEnabled = (1 << 9),
        /// <summary>
        /// When on, allows recording multiple versions against a single environment 
        /// for documents open in the web-based editor.
        /// </summary>
        EditOldVersions = (1 << 10),
        /// <summary>
        /// When on, comparison attachments will be created when a document of the 
        /// new versions is edited within the cabinet. For NDWeb, the compare 
        /// attachment will be available when on.
        /// </summary>
        ComparisonAttach = (1 << 11),
        /// <summary>
        /// When Set, it Enables Filing Option for ROOM ONLY and Room ENABLED 
        /// (Ref Rev 3.023)
        /// e.g.
        /// Ref Rev 3.023 (VERSION NUMBER 359) 
        /// When on and the document is owned by a workspace, the document always- 
        /// file to workspace value will be forced on bypassing the value of the 
        /// userOptions file-to-workspace-option.
        /// </summary>
        FilingOptionBit1 = (1 << 12),
        /// <summary>
        /// When Set, it Enables Filing Option for ROOM ONLY and DOM Capable  
        /// (Ref Rev 3.023)
        /// e.g.
        /// Ref Rev 3.023 (VERSION NUMBER 359) 
        /// When on and the document is owned by a workspace, the document always- 
        /// file-to-workspace value will be forced off bypassing the value of the 
        /// userOptions file-to-workspace-option.
        /// </summary>
        FilingOptionBit2 = (1 << 13),
        /// <summary>
        /// When on, each new version for an existing document requires a new 
        /// description. When a new version is created, this flag is checked to see if 
        /// the new version description should default the last version description and 
        /// whether the user should be prompted.
        /// </summary>
        AutoVersionNamePrompt = (1 << 14),
        /// <summary>
        /// When on, filing a document within a workspace is forbidden. The cabinet 
        /// default module will handle this value.
        /// </summary>
        NoFilingInWorkspace = (1 << 15),
        /// <summary>
        /// When on, Intrazone users can open the resource bypassing the 
        /// authentication.
        /// </summary>
        UnauthPrinAccess = (1 << 16),
        /// <summary>
        /// When off, Versioning Rights must be maintained for each V5 area.
        /// When on, Versioning Rights will be ignored.
        /// </summary>
        VersionChgRights = (1 << 17),
        /// <summary>
        /// When on and the ZentaNor Bridging Program is configured properly, 
        /// archival process will automatically start when the document is filed or 
        /// updated. No manual archival process for the document will be required.
        /// </summary>
        Archival = (1 << 18),
        /// <summary>
        /// When on, the cabinet will only be visible in ZentaNor Web..
        /// </summary>
        ProtectedCab = (1 << 19),
        /// <summary>
        /// When on, disable external user notification feature
        /// </summary>
        NoExtUserNotify = (1 << 20),
        /// <summary>
        /// When on, the workspace of the cabinet will automatically inherit its parent 
        /// cabinet logo.
        /// </summary>
        NbInheritLogo = (1 << 21),
        /// <summary>
        /// When on, the cabinet will have the option to set cabinet default
        /// </summary>
        AutoFilter = (1 << 22),
        /// <summary>
        /// When off, External Deliver Feature for Cabinet will be turned off.
        ///  Internal user can set to on to enable Document Deliver feature using 
        ///  MuteRights Command.
        /// </summary>
        DeliverDoc = (1 << 23),
        /// <summary>
        /// When on, even in the presence of AttacheyServer dlls, preventing the use 
        /// of the Online Editor.
        /// </summary>
        NoOnlineEditor = (1 << 24),
        /// <summary>
        /// When on, the copy link feature is not allowed and is turned off in the UI.
        /// </summary>
        NotCopyLink = (1 << 25),
        /// <summary>
        /// When off, only the admin or users with WSM Rights can revoke documents 
        /// from the room, cabinet or workspace pass the cabinet check.
        /// </summary>
        RevokeAdminOnly = (1 << 26),
        /// <summary>
        /// When on, cabinet will be disabled
        /// </summary>
        CabIsDisabled = (1 << 27),
        /// <summary>
        /// When on, users will not be able to undelete documents and will not be 
        /// able to show deleted documents.  Deleted Workspaces will be purged 
        /// immediately instead of having a 30 day grace period.
        /// </summary>
        PurgeImmediate = (1 << 28),
        /// <summary>
        /// When on, external users will be able to download multiple documents in the 
        /// cabinet.
        /// </summary>
        AllowExtMultiDownload = (1 << 29),
        /// <summary>
        /// When on, only an Admin or an Admin with WSM rights can create, or assign 
        /// an ACL to, a first-level top-level folder.
        /// </summary>
        AllTopFoldersAdminOnly = (1 << 30),
        /// <summary>
        /// Written as 1u &lt;&lt; 31 because the int 1 &lt;&lt; 31 is -2,147,483,648, which cannot
        /// convert to the ulong underlying type as a constant and fails to compile. The value is
        /// 2,147,483,648, and an unchecked cast of it to int gives -2,147,483,648 again.
        /// </summary>
        GenerateVersionNameOnApplication = (1u << 31),
        /// <summary>
        /// When on, a document administrator is prompted for the empty prompt-if-empty attributes as if they were required.
        /// </summary>
        AdminsAlwaysPromptForMissingAttributes = (1ul << 32),
        /// <summary>
        /// When on, the prompt-if-empty attributes of a new document (one made from a template) are prompted for as if required.
        /// </summary>
        TemplateGeneratedDocumentsPromptForMissingAttributes = (1ul << 33)
    }
}
