using System;

namespace ZentaNor.Rest.Contracts.Enums.V2
{
    /// <summary>
    ///     OptionalAttributes
    /// </summary>
    [Flags]
    public enum OptionalAttributes : ulong
    {
        /// <summary>
        ///     None
        /// </summary>
        None = 0,

        /// <summary>
        /// AllowAttachmentCount
        /// </summary>
        AllowAttachmentCount = 0x00000001,

        /// <summary>
        /// AllowCheckedOutState
        /// </summary>
        AllowCheckedOutState = 0x00000002,

        /// <summary>
        /// CheckedOutBy
        /// </summary>
        CheckedOutBy = 0x00000004,

        /// <summary>
        /// EmailAttributes
        /// </summary>
        EmailAttributes = 0x00000008,

        /// <summary>
        /// IncludeAcls
        /// </summary>
        IncludeAcls = 0x00000010,

        /// <summary>
        /// DeletedStatus
        /// </summary>
        DeletedStatus = 0x00000020,

        /// <summary>
        /// HoverTip
        /// </summary>
        HoverTip = 0x00000040,

        /// <summary>
        /// Descriptions
        /// </summary>
        Descriptions = 0x00000080,

        /// <summary>
        /// StandardAttributes
        /// </summary>
        StandardAttributes = 0x00000100,

        /// <summary>
        /// StatusAttributes
        /// </summary>
        StatusAttributes = 0x00000200,
        /// <summary>
        /// Alias of StatusAttributes (0x200). Where names share a value, Enum.ToString may return
        /// any of them, so compare values, not names.
        /// </summary>
        Status = StatusAttributes,

        /// <summary>
        /// Favorite
        /// </summary>
        Favorite = 0x00000400,

        /// <summary>
        /// Hold
        /// </summary>
        Hold = 0x00000800,

        /// <summary>
        /// EchoAllowed
        /// </summary>
        EchoAllowed = 0x00001000,
        /// <summary>
        /// Alias of EchoAllowed (0x1000), and it parses to the same value.
        /// </summary>
        Echo = EchoAllowed,

        /// <summary>
        /// Source
        /// </summary>
        Source = 0x00002000,

        /// <summary>
        /// Versions
        /// </summary>
        Versions = 0x00004000,
        /// <summary>
        /// Bit 27. It is declared beside Versions, but its value lies between DataLossPrevention
        /// (bit 26) and IncludeRepositoryInformation (bit 28).
        /// </summary>
        VersionsLite = 0x08000000, 

        /// <summary>
        /// DisplayNames
        /// </summary>
        DisplayNames = 0x00008000,
        /// <summary>
        /// Alias of DisplayNames (0x8000).
        /// </summary>
        DispNames = DisplayNames,

        /// <summary>
        /// WopiSrc
        /// </summary>
        WopiSrc = 0x00010000,

        /// <summary>
        /// DocAttachments
        /// </summary>
        DocAttachments = 0x00020000,
        /// <summary>
        /// Attachments and DocumentAttachments both alias DocAttachments (0x20000).
        /// </summary>
        Attachments = DocAttachments,
        DocumentAttachments = DocAttachments,

        /// <summary>
        /// CustomAttributes
        /// </summary>
        CustomAttributes = 0x00040000,

        /// <summary>
        /// Sync
        /// </summary>
        Sync = 0x00080000,

        /// <summary>
        /// Locations
        /// </summary>
        Locations = 0x00100000,

        /// <summary>
        /// Containers
        /// </summary>
        Containers = 0x00200000,

        /// <summary>
        /// Ancestors
        /// </summary>
        Ancestors = 0x00400000,

        /// <summary>
        /// ContainerInfo
        /// Version Workspace HOver Tip
        /// CabinetID
        /// </summary>
        ContainerInfo = 0x00800000,

        /// <summary>
        /// When on and Personlly Filed = contents are of the default cabinet, if an individual cabinet is found return the corresponding id; 
        /// otherwise return an individual cabinet name.
        /// </summary>
        DefaultCabinet = 0x01000000,

        /// <summary>
        /// FullCustomAttributeDefinition
        /// </summary>
        FullCustomAttributeDefinition = 0x02000000,
        /// <summary>
        /// Alias of FullCustomAttributeDefinition (0x2000000).
        /// </summary>
        FCAD = FullCustomAttributeDefinition,

        /// <summary>
        /// DataLossPrevention
        /// </summary>
        DataLossPrevention = 0x04000000,
        /// <summary>
        /// Alias of DataLossPrevention (bit 26).
        /// </summary>
        DLP = DataLossPrevention,

        /// <summary>
        /// IncludeRepositoryInformation
        /// </summary>
        IncludeRepositoryInformation = 0x10000000,

        /// <summary>
        /// IncludeCabinetInformation
        /// </summary>
        IncludeCabinetInformation = 0x20000000,

        /// <summary>
        /// PreviousContent
        /// </summary>
        PreviousContent = 0x40000000, 

        /// <summary>
        /// This attribute is used ONLY to workspaces.
        /// InternalUser: Return red nodes if any ancestor is external.
        /// ExternalUser: Return red nodes if node is external, e,g. is a Repository or has external acl.
        /// </summary>
        IncludeIsExternalToACL = 0x80000000,

        /// <summary>
        /// This attribute is used to fetch the Container information (for Shared Space)
        /// of all documents returned in a given response.  When user does not have access
        /// to the Shared Space the container is composed of the sharespace name masked and
        /// a redacted material lock color.  If the user has access, the sharespace name will
        /// appear as-is and the redacted material lock will be returned as well.
        /// </summary>
        IncludeCollaborationSpaceContainerInfo = 0x100000000,

        /// <summary>
        /// Do not fetch any dynamic attributes this results in faster response at the
        /// cost of each container needing to be fetched.
        /// </summary>
        FilterDynamicAttributes = 0x200000000,

        /// <summary>
        /// Returns both containers and ancestors.  Used following UnfileAndFile
        /// For containers - look at IncludeCollaborationSpaceContainerInfo (Shared Space)
        /// </summary>
        ContainersAncestors = 0x400000000,

        /// <summary>
        /// Internal use only
        /// </summary>
        IgnoreUser = 0x800000000,

        /// <summary>
        /// LockDocumentInformation
        /// </summary>
        LockDocumentInformation = 0x1000000000,

        /// <summary>
        /// UseLongName
        /// </summary>
        UseLongName = 0x2000000000,

        /// <summary>
        /// ContainerRecentActivity
        /// </summary>
        ContainerRecentActivity = 0x4000000000,

        /// <summary>
        /// Bit 39. NextSyncDate is bit 40 and IncludeClosedAttributeFiling is bit 47, so bits 41–46
        /// have no name.
        /// </summary>
        FilterWorkspaceDuplicates = 0x8000000000,
        /// <summary>
        /// Alias of FilterWorkspaceDuplicates; it parses to the same bit.
        /// </summary>
        FWD = FilterWorkspaceDuplicates,

        /// <summary>
        /// Bit 40, which is 1,099,511,627,776.
        /// </summary>
        NextSyncDate = 0x10000000000,

        /// <summary>
        /// When used for folders or workspaces, will determine if the current user is still
        /// able to file within the node (Folder/Workspace) after removing closed and/or AttributeFiling.
        /// When marked true, the node will be returned despite not having PolicyBasedFiling
        /// or AttributeFiling enabled.  When false, this can result in a user not being
        /// able to select a folder or subfolder for filing resulting in a new folder being
        /// created or a feature workspace. 
        /// </summary>
        IncludeClosedAttributeFiling = 0x800000000000,

        /// <summary>
        /// Author (a column of the V2 document lists)
        /// </summary>
        Author = 0x1000000000000,

        /// <summary>
        /// Class (a column of the V2 document lists)
        /// </summary>
        Class = 0x2000000000000,

        /// <summary>
        /// Description (a column of the V2 document lists)
        /// </summary>
        Description = 0x4000000000000,

        /// <summary>
        /// EMail (a column of the V2 document lists)
        /// </summary>
        EMail = 0x8000000000000,

        /// <summary>
        /// Extension (a column of the V2 document lists)
        /// </summary>
        Extension = 0x10000000000000,

        /// <summary>
        /// HasAccess (a column of the V2 document lists)
        /// </summary>
        HasAccess = 0x20000000000000,

        /// <summary>
        /// IsCheckedOut (a column of the V2 document lists)
        /// </summary>
        IsCheckedOut = 0x40000000000000,

        /// <summary>
        /// IsLaunchLockedForEdit (a column of the V2 document lists)
        /// </summary>
        IsLaunchLockedForEdit = 0x80000000000000,

        /// <summary>
        /// IsLocal (a column of the V2 document lists)
        /// </summary>
        IsLocal = 0x100000000000000,

        /// <summary>
        /// IsSearchDocument (a column of the V2 document lists)
        /// </summary>
        IsSearchDocument = 0x200000000000000,

        /// <summary>
        /// LongName (a column of the V2 document lists)
        /// </summary>
        LongName = 0x400000000000000,

        /// <summary>
        /// MimeType (a column of the V2 document lists)
        /// </summary>
        MimeType = 0x800000000000000,

        /// <summary>
        /// Permissions (a column of the V2 document lists)
        /// </summary>
        Permissions = 0x1000000000000000,

        /// <summary>
        /// PlatformInfo (a column of the V2 document lists)
        /// </summary>
        PlatformInfo = 0x2000000000000000,

        /// <summary>
        /// Type (a column of the V2 document lists)
        /// </summary>
        Type = 0x4000000000000000,

        // The named select values of the newer API that the client asks for (044 OptionalAttributesHolder, the 018 cache
        // managers): sent by name, one at a time, never combined as flags.
        Profile = 0x8000000000000000 + 1,
        /// <summary>
        /// From Profile on, each value is the top bit (bit 63) plus a small number, so the low bits
        /// overlap the flags above. Title = 0x8000000000000002 also carries the
        /// AllowCheckedOutState bit, and HasFlag(AllowCheckedOutState) is true for it. These values
        /// match correctly only by equality; bitwise tests give false hits.
        /// </summary>
        Title = 0x8000000000000000 + 2,
        Path = 0x8000000000000000 + 3,
        Area = 0x8000000000000000 + 4,
        Version = 0x8000000000000000 + 5,
        Is_Folder = 0x8000000000000000 + 6,
        Is_Container = 0x8000000000000000 + 7,
        Is_Private = 0x8000000000000000 + 8,
        Has_Child_Folder = 0x8000000000000000 + 9,
        File_Type = 0x8000000000000000 + 10,
        Workflow_Status = 0x8000000000000000 + 11,
        OnHoldState = 0x8000000000000000 + 12,
        Create_Date = 0x8000000000000000 + 13,
        Modify_Date = 0x8000000000000000 + 14,
        Version_Update_Date = 0x8000000000000000 + 15,
        /// <summary>
        /// Email (bit 63 + 16) and EMail (bit 51) differ only by case. Case-sensitive parsing keeps
        /// them apart, but with ignoreCase either may match.
        /// </summary>
        Email = 0x8000000000000000 + 16,
        Email_Attachments = 0x8000000000000000 + 17,
        Email_Counterparty_Addresses = 0x8000000000000000 + 18,
        Echoing_Permessions = 0x8000000000000000 + 19,
        Echoing_Actions = 0x8000000000000000 + 20,
        Custom_4 = 0x8000000000000000 + 21,
        CustomAttributes_Extended = 0x8000000000000000 + 22,
        PAAttributes = 0x8000000000000000 + 23,
        Container = 0x8000000000000000 + 24,
        Locations_Extended = 0x8000000000000000 + 25,
        Locations_Path = 0x8000000000000000 + 26,
        Versions_Extended = 0x8000000000000000 + 27,
        Status_General = 0x8000000000000000 + 28,
        Status_Favorite = 0x8000000000000000 + 29,
        Status_Hold = 0x8000000000000000 + 30,
        Status_Echo = 0x8000000000000000 + 31,
        Status_Deleted = 0x8000000000000000 + 32,
        LockDocument = 0x8000000000000000 + 33,
        CheckOutInfo = 0x8000000000000000 + 34,
        Login = 0x8000000000000000 + 35,
        OwnerInfo = 0x8000000000000000 + 36,
        Other = 0x8000000000000000 + 37,
        DlpPolicies = 0x8000000000000000 + 38,
        DataClassificationInfo = 0x8000000000000000 + 39,
        Cabinets_DefaultCabinetSaveDisabled = 0x8000000000000000 + 40,
        MyRepositories_LegalHold = 0x8000000000000000 + 41,
        MyRepositories_Options2 = 0x8000000000000000 + 42,
        AttributeGroups = 0x8000000000000000 + 43,
        Cabinet = 0x8000000000000000 + 44,
        CabinetFolders = 0x8000000000000000 + 45,
        /// <summary>
        /// Inside this enum, the simple name CabinetOptions means this member, not the
        /// CabinetOptions enum type.
        /// </summary>
        CabinetOptions = 0x8000000000000000 + 46,
        ContentSupport = 0x8000000000000000 + 47,
        CurrentVersion = 0x8000000000000000 + 48,
        FieldSidebarInformation = 0x8000000000000000 + 49,
        HostSettings = 0x8000000000000000 + 50,
        IncludeStandardFields = 0x8000000000000000 + 51,
        MatterSize = 0x8000000000000000 + 52,
        ParentContainerPath = 0x8000000000000000 + 53,
        ParentFolder = 0x8000000000000000 + 54,
        Profiles = 0x8000000000000000 + 55,
        ReferenceRepositoryIds = 0x8000000000000000 + 56,
        ReturnContainerInfo = 0x8000000000000000 + 57,
        ReturnCustomAttributes = 0x8000000000000000 + 58,
        ReturnEmailAttributes = 0x8000000000000000 + 59,
        StorageAssignments = 0x8000000000000000 + 60,
        SystemWideMetadata = 0x8000000000000000 + 61,
        dlpRules = 0x8000000000000000 + 62,
        /// <summary>
        /// profileAttributes (+63) and ProfileAttributes (+70) differ only by case and are
        /// different values.
        /// </summary>
        profileAttributes = 0x8000000000000000 + 63,
        restricted = 0x8000000000000000 + 64,
        ProfileVersionInfo = 0x8000000000000000 + 65,
        ProfileAttributesShort = 0x8000000000000000 + 66,
        SignStatus = 0x8000000000000000 + 67,
        PolicyInstance = 0x8000000000000000 + 68,
        AppliedPolicies = 0x8000000000000000 + 69,
        ProfileAttributes = 0x8000000000000000 + 70,
        ClassificationDetails = 0x8000000000000000 + 71,
        /// <summary>
        /// Id = 0x8000000000000048. Its low bits 0x48 are EmailAttributes (0x8) plus HoverTip
        /// (0x40).
        /// </summary>
        Id = 0x8000000000000000 + 72,
        ParentCabinetUserReadOnly = 0x8000000000000000 + 73,
        /// <summary>
        /// Highest value is 0x800000000000004A (+74). The next free number in this block is +75.
        /// </summary>
        ParentCabinet = 0x8000000000000000 + 74
    }
}
