/*
 * Declares a broad set of environment and file-system queries. It covers folder size and
 * enumeration, and file checks for email, .eml, hidden, system, Office temp, Word backup,
 * desktop.ini and shortcut files. It also covers free space, long-path support, OS and machine
 * facts, update-URL settings, and shell actions such as pinning to Quick Access and refreshing
 * overlay icons.
 */
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.DAL.Models;
using System;
using System.Collections.Generic;
using System.IO;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface IEnvironmentHelper
    {
        long GetFolderSize(string folderPath);

        string GetDocumentName(NdDocumentInformation docInfo);

        bool ShouldBeDirectoryLocked(string fullFolderPath, NdContainer containerInfo);

        bool IsEmail(string file);

        bool CheckIfFileHasEmlExtension(string file);

        bool IsHidden(string filePath);

        bool IsSystemFile(string filePath);

        void UnlockAllDirectories(string rootPath);

        bool ContainsChildDirectories(string directoryPath);

        bool IsDirectoryEmpty(string directoryPath);

        /// <summary>
        /// The size limit is checked against a cabinet id as well as the file path.
        /// </summary>
        bool DoesFileSizeFitInNdWebSizeLimit(string fileFullPath, string cabinetId);

        /// <summary>
        /// Returns a double, in megabytes per the name, while GetFolderSize returns a long.
        /// </summary>
        double GetFreeSpaceInMb(string fullPath);

        bool IsTemporaryOfficeFile(string filePath);

        bool IsWordBackupFile(string filePath);

        bool IsDesktopIniFile(string filePath);

        bool IsShortcut(string fileName);

        string GetFileExtensionWithoutLeadingDot(string fileName);

        bool CheckIfLongPathsAreSupported();

        bool IsWindows10();

        /// <summary>
        /// SearchOption is the System.IO enum, so the caller chooses between TopDirectoryOnly and
        /// AllDirectories.
        /// </summary>
        IEnumerable<string> EnumerateFileSystemEntries(string folderFullPath, SearchOption searchOption);

        IEnumerable<string> EnumerateChildDirectories(string folderFullPath);

        /// <summary>
        /// Lets callers branch on a disk-full condition through a bool, without inspecting the
        /// exception themselves.
        /// </summary>
        bool IsDiskFullException(Exception ex);

        void PinToQuickAccess(string folderFullPath);

        bool IsAlternativeUpdateUrlEnabled();

        string AlternativeUpdateUrl();

        string GetMyDocumentsFolderPath();

        string GetMachineName();

        int GetProcessorsCount();

        void RefreshOverlayIcon(string itemFullPath);
    }
}
