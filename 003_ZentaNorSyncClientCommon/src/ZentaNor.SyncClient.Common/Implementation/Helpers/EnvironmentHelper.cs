/*
 * Static helpers for the sync client's per-user names, file classification and folder queries.
 * Per-user names come from the current Windows identity. The mutex name holds a lowercase hex
 * SHA-1 of the account name, computed once per process. The named-pipe URI holds the account name
 * with backslashes turned into forward slashes. Other helpers classify files as hidden, system,
 * desktop.ini, shortcut or Office temp, and measure, enumerate and unlock folder trees through
 * DirectoryAccessManager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Caching;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using JetBrains.Annotations;
using Microsoft.Win32;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Properties;

namespace ZentaNor.SyncClient.Common.Helpers
{
	public static class EnvironmentHelper
	{
		private const string MutexNameFormat = "ndSyncMutex_{0}";
		private const string SynchronizationServiceNamedPipeName = "net.pipe://localhost/SynchronizationService-{0}";
		private const string Windows10Name = "Windows 10";
		private const string TempExtension = ".tmp";
		private const string MsOfficeTempFileNamePrefix = "~";

		private static readonly Lazy<string> LazyClientMutexName = new Lazy<string>(() =>
			string.Format(MutexNameFormat, GetHashString(WindowsIdentity.GetCurrent().Name)));

		public static string ClientMutexName => LazyClientMutexName.Value;

		private static IEnumerable<byte> GetHash(string inputString)
		{
			using (var algorithm = SHA1.Create())
			{
				return algorithm.ComputeHash(Encoding.UTF8.GetBytes(inputString));
			}
		}

		private static string GetHashString(string inputString)
		{
			var sb = new StringBuilder();
			foreach (var b in GetHash(inputString))
			{
				sb.Append(b.ToString("x2"));
			}
			return sb.ToString();
		}

		private static string GetFullUserName()
		{
			return WindowsIdentity.GetCurrent().Name.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
		}

		public static long GetFolderSize(string folderPath)
		{
			// A blank path returns 0 before the file system is touched. A non-blank path to a
			// missing folder throws during enumeration.
			if (string.IsNullOrWhiteSpace(folderPath))
			{
				return 0;
			}

			var directoryInfo = new DirectoryInfo(folderPath);
			// Recurses through all subfolders and sums file lengths in bytes as a long.
			return directoryInfo.EnumerateFiles("*.*", SearchOption.AllDirectories).Sum(f => f.Length);
		}

		public static Uri SynchronizationNamedPipeUri()
		{
			var pipeUrl = string.Format(SynchronizationServiceNamedPipeName, GetFullUserName());
			return new Uri(pipeUrl);
		}

		public static string NormalizeSlashForUrl(string inputString)
		{
			return inputString.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
		}

		/// <summary>
		/// On Windows the volume separator is ':', so "C:" becomes "C/".
		/// </summary>
		public static string NormalizeEnvIdForUrl(string envId)
		{
			return envId.Replace(Path.VolumeSeparatorChar, Path.AltDirectorySeparatorChar);
		}

		public static string GetDocumentName(NdDocumentInformation docInfo)
		{
			// A dot is always inserted, so an empty extension gives "name.".
			return $"{docInfo.DocInfo.Name}.{docInfo.DocInfo.Extension}";
		}

		public static bool IsHidden(string filePath)
		{
			var attributes = File.GetAttributes(filePath);
			return (attributes & FileAttributes.Hidden) == FileAttributes.Hidden;
		}

		public static bool IsSystemFile(string filePath)
		{
			var attributes = File.GetAttributes(filePath);
			return (attributes & FileAttributes.System) == FileAttributes.System;
		}

		public static IEnumerable<string> EnumerateChildDirectories(string folderFullPath)
		{
			// The length filter runs after enumeration, so over-long paths are silently skipped
			// instead of returned.
			return Directory.EnumerateDirectories(folderFullPath, "*", SearchOption.AllDirectories)
				.Where(childFolderFullPath => childFolderFullPath.Length < ConstantValues.DirectoryMaxLength); // 248 MAX_PATH for local folders, https://msdn.microsoft.com/en-us/library/windows/desktop/aa365247(v=vs.85).aspx
		}

		/// <summary>
		/// Deletes write restriction for all the folders inside root
		/// </summary>
		public static void UnlockAllDirectories(string rootFolderPath)
		{
			var allChildDirectories = EnumerateChildDirectories(rootFolderPath);
			// The longest paths come first, so deeper folders are unlocked before their parents
			// and the root is unlocked last. Every call passes no container type, so only the
			// default lock rules are removed.
			foreach (var directoryInfo in allChildDirectories.OrderByDescending(d => d.Length))
			{
				DirectoryAccessManager.UnlockDirectory(directoryInfo);
			}
			DirectoryAccessManager.UnlockDirectory(rootFolderPath);
		}

		public static bool ContainsChildDirectories(string directoryPath)
		{
			return Directory.GetDirectories(directoryPath).Any();
		}

		public static bool IsDirectoryEmpty(string directoryPath)
		{
			// An entry named exactly Resources.IniFileName is ignored, so a folder holding only
			// that file counts as empty. Unlike IsDesktopIniFile, this comparison is
			// case-sensitive.
			return !Directory.EnumerateFileSystemEntries(directoryPath).Any(path => Path.GetFileName(path) != Resources.IniFileName);
		}

		public static double GetFreeSpaceInMb(string fullPath)
		{
			// Picks the drive whose name equals the path root, for example "C:\" for "C:\data". A
			// relative path has an empty root, matches no drive and yields 0.
			var driveInfo = DriveInfo.GetDrives().FirstOrDefault(d => d.Name == Path.GetPathRoot(fullPath));
			// Free bytes are divided by 2^20, so 5,242,880 bytes gives 5.0.
			return driveInfo?.AvailableFreeSpace / Math.Pow(2, 20) ?? 0;
		}

		public static bool IsTemporaryOfficeFile(string filePath)
		{
			var fileExtension = Path.GetExtension(filePath);
			var fileName = Path.GetFileName(filePath);
			// A file counts as temporary when it has no extension, starts with '~', or ends in
			// .tmp in any case. For example, "~$report.docx" and "README" both match.
			return string.IsNullOrWhiteSpace(fileExtension) || fileName.StartsWith(MsOfficeTempFileNamePrefix) ||
				string.Equals(fileExtension, TempExtension, StringComparison.OrdinalIgnoreCase);
		}

		public static bool IsDesktopIniFile(string filePath)
		{
			return Path.GetFileName(filePath).Equals(Resources.IniFileName, StringComparison.OrdinalIgnoreCase);
		}

		public static bool IsShortcut(string fileName)
		{
			return string.Equals(Path.GetExtension(fileName), ".lnk", StringComparison.OrdinalIgnoreCase);
		}

		public static string GetFileExtensionWithoutLeadingDot(string fileName)
		{
			// Path.GetExtension returns only the last extension, so "a.tar.gz" gives "gz".
			return Path.GetExtension(fileName).Replace(".", string.Empty);
		}

		public static bool IsWindows10()
		{
			// Decides by the prefix of the ProductName value under HKLM.
			var productName = (string)Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion").GetValue("ProductName");
			return productName.StartsWith(Windows10Name);
		}

		public static IEnumerable<string> EnumerateFileSystemEntries(string folderFullPath, SearchOption searchOption)
		{
			return Directory.EnumerateFileSystemEntries(folderFullPath, "*", searchOption);
		}
	}
}
