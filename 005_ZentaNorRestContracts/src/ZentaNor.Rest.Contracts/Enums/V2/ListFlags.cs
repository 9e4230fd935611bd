using System;

namespace ZentaNor.Rest.Contracts.Enums.V2
{
    /// <summary>
    /// List Flags
    /// </summary>
    [Flags]
    public enum ListFlags
    {
        /// <summary>
        /// Zero
        /// </summary>
        None = 0,

        /// <summary>
        /// Raw
        /// </summary>
        Raw = (1 << 0),

        /// <summary>
        /// Folders only
        /// </summary>
        FoldersOnly = (1 << 1),

        /// <summary>
        /// Include deleted
        /// </summary>
        IncludeDeleted = (1 << 2),
        
        /// <summary>
        /// Documents
        /// </summary>
        Documents = (1 << 3),

        /// <summary>
        /// Emails
        /// </summary>
        Emails = (1 << 4),

        /// <summary>
        /// Shared spaces
        /// </summary>
        SharedSpaces = (1 << 5),

        /// <summary>
        /// Include shell
        /// </summary>
        IncludeShell = (1 << 6),

        /// <summary>
        /// Filter ws
        /// </summary>
        FilterWS = (1 << 7),

        /// <summary>
        /// Filter shared spaces
        /// </summary>
        FilterSharedSpaces = (1 << 8),

        /// <summary>
        /// Byte size
        /// </summary>
        ByteSize = (1 << 9),

        /// <summary>
        /// Checked out only
        /// </summary>
        CheckedOutOnly = (1 << 10),

        /// <summary>
        /// Allow deleted
        /// </summary>
        AllowDeleted = (1 << 12),

        /// <summary>
        /// Filter shared space envelopes
        /// </summary>
        FilterSharedSpaceEnvelopes = (1 << 13),

        /// <summary>
        /// Skip update save
        /// </summary>
        SkipUpdateSave = (1 << 14),

        /// <summary>
        /// Skip jumbo folder check
        /// </summary>
        SkipJumboFolderCheck = (1 << 15),

        /// <summary>
        /// Validate workspaces
        /// </summary>
        ValidateWorkspaces = (1 << 16),

        /// <summary>
        /// Skip cabinet inbox
        /// </summary>
        SkipCabinetInbox = (1 << 17),
        /// <summary>
        /// Bit 18 (262,144). Bit 11 has no name, so after CheckedOutOnly (1,024) the next flag is
        /// AllowDeleted (4,096). Combined values add up, e.g. FoldersOnly | IncludeDeleted = 2 + 4
        /// = 6. The int type leaves room up to bit 30.
        /// </summary>
        ExcludeSpecialCabinet = (1 << 18)
    }

}
