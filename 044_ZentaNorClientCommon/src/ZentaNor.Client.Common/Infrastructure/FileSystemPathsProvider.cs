using System;
using System.IO;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Common.Infrastructure
{
    /// <summary>
    /// The folders of the echo: the root folder (the echoing folder the user chose, else RootEchoFolderName under the
    /// local application data), a cache folder per user under it, and the folders below them.
    /// </summary>
    public static class FileSystemPathsProvider
    {
        public static string GetRootFolder()
        {
            return GetRootFolder(Properties.Settings.Default);
        }

        public static string GetRootFolder(IEchoingSettings echoingSettings)
        {
            var rootFolder = string.IsNullOrEmpty(echoingSettings.EchoingFolderPath)
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), echoingSettings.RootEchoFolderName)
                : echoingSettings.EchoingFolderPath;
            return CreateDirectoryIfNotExist(rootFolder);
        }

        public static string GetUserCacheFolder(string rootFolder, string userId)
        {
            return CreateDirectoryIfNotExist(rootFolder, userId);
        }

        public static string CreateDirectoryIfNotExist(string parentFolder, string folderName)
        {
            return CreateDirectoryIfNotExist(Path.Combine(parentFolder, folderName));
        }

        public static string CreateDirectoryIfNotExist(string folder)
        {
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
