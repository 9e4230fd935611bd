/*
 * Implements IEnvironmentHelper mostly by forwarding to the static EnvironmentHelper, so callers
 * work through an interface. The members with their own logic are extension-based file checks, the
 * folder lock rule, the upload size check, a long-path registry check, disk-full detection from an
 * exception's HResult, and two shell calls. Of the injected services, the root-path provider
 * serves the lock rule, and the file info and repository options helpers serve the size check.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    using Microsoft.Win32;
    using ZentaNor.Client.Common.Contracts.Enums;
    using ZentaNor.Client.Common.Contracts.Interfaces;
    using ZentaNor.Rest.Contracts.Models.V1;
    using ZentaNor.SyncClient.Common.DAL.Models;
    using ZentaNor.SyncClient.Common.Helpers;
    using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
    using ZentaNor.SyncClient.Common.Properties;
    using Shell32;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using IEnvironmentHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IEnvironmentHelper;
    using IFileInfoHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IFileInfoHelper;

    public class EnvironmentHelperWrapper : IEnvironmentHelper
    {
        private readonly INdSyncRootFolderLocationProvider ndSyncRootFolderLocationProvider;
        private readonly IFileInfoHelper fileInfoHelper;
        private readonly IRepositoryOptionsHelper repositoryOptionsHelper;

        private const string EmlExtension = ".eml";
        private const string MsgExtension = ".msg";
        /// <summary>
        /// Both lookups compare against lower-cased extensions, so these entries must stay lower
        /// case with their leading dot.
        /// </summary>
        private static readonly string[] EmailExtensions = { EmlExtension, MsgExtension };
        private static readonly string[] WordBackupFileExtensions = { ".wbk", ".bk" };

        public EnvironmentHelperWrapper(
            INdSyncRootFolderLocationProvider ndSyncRootFolderLocationProvider,
            IFileInfoHelper fileInfoHelper,
            IRepositoryOptionsHelper repositoryOptionsHelper)
        {
            this.ndSyncRootFolderLocationProvider = ndSyncRootFolderLocationProvider;
            this.fileInfoHelper = fileInfoHelper;
            this.repositoryOptionsHelper = repositoryOptionsHelper;
        }

        public long GetFolderSize(string folderPath) => EnvironmentHelper.GetFolderSize(folderPath);

        public string GetDocumentName(NdDocumentInformation docInfo) => EnvironmentHelper.GetDocumentName(docInfo);

        /// <summary>
        /// True when the container asks for locking or when the path is exactly the sync root; a
        /// null container leaves only the root check. The comparison is ordinal and case-sensitive,
        /// so a path that differs in case or has a trailing separator does not count as the root.
        /// </summary>
        public bool ShouldBeDirectoryLocked(string fullFolderPath, NdContainer containerInfo)
            => containerInfo?.ShouldContainerFolderBeLocked == true
                || ndSyncRootFolderLocationProvider.NdSyncRootFolderPath == fullFolderPath;

        /// <summary>
        /// The extension is lower-cased before the lookup; a path without an extension gives an
        /// empty string, which returns false.
        /// </summary>
        public bool IsEmail(string file) => EmailExtensions.Contains(Path.GetExtension(file).ToLower());

        /// <summary>
        /// Matches only .eml, ignoring case without culture rules.
        /// </summary>
        public bool CheckIfFileHasEmlExtension(string file) => string.Equals(Path.GetExtension(file), EmlExtension, StringComparison.OrdinalIgnoreCase);

        public bool IsHidden(string filePath) => EnvironmentHelper.IsHidden(filePath);

        public bool IsSystemFile(string filePath) => EnvironmentHelper.IsSystemFile(filePath);

        public void UnlockAllDirectories(string rootPath) => EnvironmentHelper.UnlockAllDirectories(rootPath);

        public bool ContainsChildDirectories(string directoryPath) => EnvironmentHelper.ContainsChildDirectories(directoryPath);

        public bool IsDirectoryEmpty(string directoryPath) => EnvironmentHelper.IsDirectoryEmpty(directoryPath);

        /// <summary>
        /// Only a TooBig result fails; every other result from the cabinet check counts as fitting.
        /// The size is read first, so a missing file throws from FileInfo before the cabinet is
        /// checked.
        /// </summary>
        public bool DoesFileSizeFitInNdWebSizeLimit(string fileFullPath, string cabinetId)
        {
            var fileSize = fileInfoHelper.GetFileSize(fileFullPath);
            return repositoryOptionsHelper.CheckUploadAllowedByCabinet(cabinetId, fileSize) != UploadSizeValidationResult.TooBig;
        }

        public double GetFreeSpaceInMb(string fullPath) => EnvironmentHelper.GetFreeSpaceInMb(fullPath);

        public bool IsTemporaryOfficeFile(string filePath) => EnvironmentHelper.IsTemporaryOfficeFile(filePath);

        public bool IsWordBackupFile(string filePath)
        {
            var extension = Path.GetExtension(filePath);

            // The whitespace check covers paths without an extension before the lower-casing; .wbk
            // and .bk match in any case.
            return !string.IsNullOrWhiteSpace(extension) && WordBackupFileExtensions.Contains(extension.ToLower());
        }

        public bool IsDesktopIniFile(string filePath) => EnvironmentHelper.IsDesktopIniFile(filePath);

        public bool IsShortcut(string fileName) => EnvironmentHelper.IsShortcut(fileName);

        public string GetFileExtensionWithoutLeadingDot(string fileName) => EnvironmentHelper.GetFileExtensionWithoutLeadingDot(fileName);

        public bool IsWindows10() => EnvironmentHelper.IsWindows10();

        /// <summary>
        /// Returns false without reading the registry unless the OS is Windows 10, and also returns
        /// false when the key is missing. A missing LongPathsEnabled value converts from null to 0,
        /// so only a stored 1 gives true.
        /// </summary>
        public bool CheckIfLongPathsAreSupported()
        {
            if (!IsWindows10())
            {
                return false;
            }

            var regKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\FileSystem");

            if (regKey == null)
            {
                return false;
            }

            using (regKey)
            {
                return Convert.ToInt32(regKey.GetValue("LongPathsEnabled")) == 1;
            }
        }

        public IEnumerable<string> EnumerateFileSystemEntries(string folderFullPath, SearchOption searchOption) =>
            EnvironmentHelper.EnumerateFileSystemEntries(folderFullPath, searchOption);

        /// <summary>
        /// Lazily lists every descendant directory at all depths, not only the direct children.
        /// </summary>
        public IEnumerable<string> EnumerateChildDirectories(string folderFullPath) =>
            Directory.EnumerateDirectories(folderFullPath, "*", SearchOption.AllDirectories);

        /// <summary>
        /// A Win32 error wrapped as an HRESULT keeps its code in the low 16 bits, so the mask
        /// removes severity and facility. For example, 0x80070070 masks to 0x70, which is
        /// ERROR_DISK_FULL, and returns true.
        /// </summary>
        public bool IsDiskFullException(Exception ex)
        {
            const int ERROR_HANDLE_DISK_FULL = 0x27;
            const int ERROR_DISK_FULL = 0x70;

            var hr = ex.HResult & 0xFFFF;

            return hr == ERROR_HANDLE_DISK_FULL || hr == ERROR_DISK_FULL;
        }

        /// <summary>
        /// Late-binds the Shell.Application COM object and invokes the pintohome verb on the
        /// folder's own shell item.
        /// </summary>
        public void PinToQuickAccess(string folderFullPath)
        {
            // Allow to find specified folder in the default network browser shared folder under quick access section
            Type shellType = Type.GetTypeFromProgID("Shell.Application");

            dynamic shell = Activator.CreateInstance(shellType);
            Folder2 objFolder = shell.NameSpace(folderFullPath);
            objFolder.Self.InvokeVerb("pintohome");
        }

        public bool IsAlternativeUpdateUrlEnabled() => Settings.Default.AlternativeUpdateUrlEnabled;

        public string AlternativeUpdateUrl() => Settings.Default.AlternativeUpdateUrl;

        public string GetMyDocumentsFolderPath() => Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        public string GetMachineName() => Environment.MachineName;

        public int GetProcessorsCount() => Environment.ProcessorCount;

        /// <summary>
        /// SHChangeNotify with SHCNF_PATHW takes a pointer to a UTF-16 path, so the string is
        /// copied to unmanaged memory and freed in finally even when the call throws.
        /// SHCNE_UPDATEITEM asks the shell to redraw that item.
        /// </summary>
        public void RefreshOverlayIcon(string itemFullPath)
        {
            var itemPtr = Marshal.StringToHGlobalUni(itemFullPath);
            try
            {
                NativeMethods.SHChangeNotify(NativeMethods.HChangeNotifyEventID.SHCNE_UPDATEITEM, NativeMethods.HChangeNotifyFlags.SHCNF_PATHW, itemPtr, IntPtr.Zero);
            }
            finally
            {
                Marshal.FreeHGlobal(itemPtr);
            }
        }
    }
}
