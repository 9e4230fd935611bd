/*
 * Collects values shared across the sync client: change command names, repository statuses, size
 * and path-length limits, a reserved device-name pattern and container-type lists. Const members
 * are compiled into each assembly that uses them, so changing one needs those callers rebuilt. The
 * static readonly members are built once, when the class is first used.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ZentaNor.SyncClient.Common.DAL.Models;

namespace ZentaNor.SyncClient.Common
{
    public class ConstantValues
    {
        /// <summary>
        /// Go by the values, not the member names: CreateNewFolderCommand is "CONTAINER" and
        /// UpdateCommand is "GET", and the sync list commands contain spaces.
        /// </summary>
        public const string CreateNewFolderCommand = "CONTAINER";
        public const string NewCommand = "NEW";
        public const string UpdateCommand = "GET";
        public const string RenameCommand = "RENAME";
        public const string DeleteCommand = "DELETE";
        public const string UnsyncedCommand = "UNSYNCED";
        public const string MoveCommand = "MOVE";
        public const string UnlinkedCommand = "UNLINKED";
        public const string PurgeCommand = "PURGE";
        public const string RelinkCommand = "RELINK";
        public const string AddToSyncCommand = "ADD TO SYNC";
        public const string RemoveFromSyncCommand = "REMOVE FROM SYNC";

        /// <summary>
        /// The statuses are lower-case literals, so an ordinal comparison only matches text in that
        /// exact case.
        /// </summary>
        public const string LinkedRepoStatus = "linked";
        public const string UnlinkedRepoStatus = "unlinked";
        public const string PurgedRepoStatus = "purged";


        public const string ShortcutExtension = ".lnk";

        public const string EnvelopeId = "EnvId";
        public const int MaxUrlLength = 2048;
        public const int MaxFileAmountInContainer = 5000;

        public const int MaxNumberOfRecentlySyncedDocumentsStoredInDatabase = 50;

        public const int NdSyncFolderIconIndex = 5;

        /// <summary>
        /// This is 2 × 1024³ = 2,147,483,648 bytes. The L suffix makes the product a long, because
        /// as int constants it would exceed int.MaxValue and fail to compile.
        /// </summary>
        public const long MaxFileSizeForV1Upload = 2L * 1024 * 1024 * 1024;
        /// <summary>
        /// This is 50 × 1024³ = 53,687,091,200 bytes.
        /// </summary>
        public const long MaxDocumentUploadFileSize = 50L * 1024 * 1024 * 1024;

        /// <summary>
        /// Every length limit below is a character count no greater than this 260.
        /// </summary>
        public const int MaxPathLength = 260;
        public const int DirectoryMaxLength = 248;
        public const int ShortcutMaxLength = 250;
        public const int DirectoryTruncatedMaxLength = 230;
        public const int FileMaxLengthWithLongPath = 256;
        public const int FileTruncatedMaxLength = 239;
        public const int FileDocumentCopyTruncatedMaxLength = 248;
        public const int FileUnsavedCopyTruncatedMaxLength = 244;
        public const int FileRestCharactersForIterator = 19;
        public const int FileRestCharactersForIteratorWithIterator = 24;
        public const int ContainerNameMaxLength = 100;
        public const int FileNameMaxLength = 200;

        /// <summary>
        /// Being const false, any branch that tests it is fixed at compile time.
        /// </summary>
        public const bool EnabledLongNameFeature = false;

        public const int LowDiskSpaceAmount = 500;

        public const string QuarantineFolderName = "Quarantined Items";

        public const string QuarantineFolderEnvelopeId = "QuarantineFolder";

        public const string ShellProgramId = "Shell.Application";

        public const string AllItemsSearchPattern = "*";

        /// <summary>
        /// Anchored and case-insensitive, it matches CON, PRN, AUX, NUL, or COM/LPT plus one digit,
        /// then optional whitespace and any dot-led suffix. So "con", "COM1.txt" and "LPT1 .log"
        /// match, but "CONFIG" and "console.txt" do not.
        /// </summary>
        public static readonly Regex ReservedFileNames = new Regex(@"^((CON|PRN|AUX|NUL|((COM|LPT)\d))(\s*)((\.)(.+)?)*)$",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        public static readonly string[] DocumentChangeCommandTypes =
        {
            NewCommand,
            UpdateCommand
        };

        public static readonly string[] RemoveContainerChangeCommandTypes =
        {
            DeleteCommand,
            PurgeCommand,
            UnsyncedCommand
        };

        /// <summary>
        /// Same types as ContainerTypesWhichShouldBeLocked plus CabinetFolder.
        /// </summary>
        public static readonly IEnumerable<NdSyncContainerType> ContainersDeletionRestrictedTypes =
            new List<NdSyncContainerType>
            {
                NdSyncContainerType.Repository,
                NdSyncContainerType.Cabinet,
                NdSyncContainerType.Workspace,
                NdSyncContainerType.Filter,
                NdSyncContainerType.CabinetFolder,
                NdSyncContainerType.CollaborationSpace
            };

        /// <summary>
        /// A list of container types which should be locked
        /// </summary>
        public static readonly IEnumerable<NdSyncContainerType> ContainerTypesWhichShouldBeLocked =
            new List<NdSyncContainerType>
            {
                NdSyncContainerType.Repository,
                NdSyncContainerType.Cabinet,
                NdSyncContainerType.Workspace,
                NdSyncContainerType.Filter,
                NdSyncContainerType.CollaborationSpace
            };
    }
}
