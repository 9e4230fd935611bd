/*
 * Repository feature bit flags held in a ulong, so bits 32 to 35 fit beside the first 32.
 * LargeFileEnabled shares a bit with AllowLargeFiles, VersionDefect with Reserved5 and
 * FlexStoreIdSearch with Reserved6, so setting one reads back as both.
 */
using System;

namespace ZentaNor.Rest.Contracts.Enums.V2
{
    [Flags]
    public enum RepositoryOptions : ulong
    {
        None = 0,
        AllowLargeFiles = (1 << 0),
        LargeFileEnabled = AllowLargeFiles,
        Reserved2 = (1 << 1),
        Profiling = (1 << 2),
        FullTextSearching = (1 << 3),
        DocumentFiling = (1 << 4),
        CabinetAdminsCreateUsersAndGroups = (1 << 5),
        Calendaring = (1 << 6),
        DocumentDelivery = (1 << 7),
        ValsaLia = (1 << 8),
        ShareSpaces = (1 << 9),
        EmsAddInEmsProfiler = (1 << 10),
        FolderSearching = (1 << 11),
        StorageEncryption = (1 << 12),
        Reserved3 = (1 << 13),
        Reserved4 = (1 << 14),
        PreventDocumentMovesFromRepository = (1 << 15),
        CloudStgIntegration1 = (1 << 16),
        CloudStgIntegration2 = (1 << 17),
        TrialAccount = (1 << 18),
        NdFlexStorePrivateStorage = (1 << 19),
        WorkspaceLevelEncryptionKeys = (1 << 20),
        AdminsMayDisableCabinet = (1 << 21),
        DataProtection = (1 << 22),
        IndexAllFileVersions = (1 << 23),
        ThreadKMIntegration = (1 << 24),
        Analytics = (1 << 25),
        ThreadKMDispalyInNdWeb = (1 << 26),
        OCRBacklogProcessing = (1 << 27),
        OCRActiveMonitoring = (1 << 28),
        Reserved5 = (1 << 29),
        Reserved6 = (1 << 30),
        /// <summary>
        /// The u suffix keeps bit 31 a positive constant; as an int, 1 &lt;&lt; 31 is negative and
        /// cannot convert to ulong.
        /// </summary>
        DoNotUse = (1u << 31),
        /// <summary>
        /// From bit 32 on, 1ul is needed: an int shift count is taken modulo 32, so 1 &lt;&lt; 32
        /// would give 1, the same bit as AllowLargeFiles.
        /// </summary>
        FlexStores = (1ul << 32),
        IsSensitivityEnabled = (1ul << 33),
        PreventNewPrimaryVersion = (1ul << 34),
        VersionDefect = Reserved5,
        FlexStoreIdSearch = Reserved6,
        DocumentInteractionAccessModeEnabled = (1ul << 35)
    }
}
