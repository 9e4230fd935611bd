/*
 * Gives sync container folders a custom shell icon. ChangeContainerIcon picks an icon index from
 * the folder's root path or its container type. CreateDesktopIniFile then writes the icon DLL path
 * and that index into an INI file in the folder and marks the file and folder so the shell applies
 * it. The icon DLL is looked up next to the executing assembly. Failures inside
 * ChangeContainerIcon are logged rather than thrown.
 */
using System;
using System.IO;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Properties;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class ContainerIconManager : IContainerIconManager
    {
        /// <summary>
        /// Section and key names the Windows shell reads from a folder's INI file for a custom
        /// icon.
        /// </summary>
        private const string IniKeyIconFile = "IconFile";
        private const string IniKeyIconIndex = "IconIndex";
        private const string IniSection = ".ShellClassInfo";
        /// <summary>
        /// Icon indexes inside the icon DLL; NotFoundIconIndex means no icon and is filtered out by
        /// the greater-than check in ChangeContainerIcon.
        /// </summary>
        private const int CabinetIndex = 0;
        private const int FilterIndex = 1;
        private const int RepositoryIndex = 3;
        private const int WorkspaceIndex = 4;
        private const int QuarantinedItemsIndex = 6;
        private const int CollaborationSpaceIndex = 7;
        private const int NotFoundIconIndex = -1;
        private readonly IPathHelper pathHelper;
        private readonly IExceptionLogger exceptionLogger;

        public ContainerIconManager(IPathHelper pathHelper, IExceptionLogger exceptionLogger)
        {
            this.pathHelper = pathHelper;
            this.exceptionLogger = exceptionLogger;
        }

        /// <summary>
        /// The order of checks sets precedence. A root path equal to the sync root gets index 5,
        /// then a root of "Quarantined Items" gets index 6, and only then does the container type
        /// count. For example, a Workspace under the quarantine root gets 6, not 4. A missing
        /// folder is skipped.
        /// </summary>
        public void ChangeContainerIcon(NdSyncContainerType containerType, string containerPath)
        {
            if (Directory.Exists(containerPath))
            {
                try
                {
                    int iconIndex = NotFoundIconIndex;
                    string rootContainerPath = pathHelper.GetRootDocPath(containerPath);
                    if (ShouldBeIconChanged(rootContainerPath))
                    {
                        iconIndex = 5;
                    }
                    else if (rootContainerPath == "Quarantined Items")
                    {
                        iconIndex = QuarantinedItemsIndex;
                    }
                    else if (ShouldBeIconChanged(containerType))
                    {
                        iconIndex = GetIconIndex(containerType);
                    }

                    if (iconIndex > NotFoundIconIndex)
                    {
                        CreateDesktopIniFile(containerPath, iconIndex);
                    }
                }
                catch (Exception ex)
                {
                    exceptionLogger.Log(ex, true, false);
                }
            }
        }

        private int GetIconIndex(NdSyncContainerType containerType)
        {
            switch (containerType)
            {
                case NdSyncContainerType.Repository:
                    return RepositoryIndex;
                case NdSyncContainerType.Cabinet:
                    return CabinetIndex;
                case NdSyncContainerType.Workspace:
                    return WorkspaceIndex;
                case NdSyncContainerType.Filter:
                    return FilterIndex;
                case NdSyncContainerType.CollaborationSpace:
                    return CollaborationSpaceIndex;
                default:
                    return NotFoundIconIndex;
            }
        }

        public static string GetIniFilePath(string containerPath)
        {
            return Path.Combine(containerPath, Resources.IniFileName);
        }

        /// <summary>
        /// Writes nothing when the INI file already exists, so a folder keeps its first icon even
        /// if its type later changes. Also writes nothing when the icon DLL is absent. Exceptions
        /// here reach callers that do not come through ChangeContainerIcon.
        /// </summary>
        public static void CreateDesktopIniFile(string containerPath, int iconIndex)
        {
            string iconFilePath = GetPathToDllWithIcons();
            string iconIniFilePath = GetIniFilePath(containerPath);
            if (!string.IsNullOrWhiteSpace(iconFilePath)
                && !string.IsNullOrWhiteSpace(iconIniFilePath)
                && !File.Exists(iconIniFilePath)
                && File.Exists(iconFilePath))
            {
                NativeMethods.WritePrivateProfileString(IniSection, IniKeyIconFile, iconFilePath, iconIniFilePath);
                NativeMethods.WritePrivateProfileString(IniSection, IniKeyIconIndex, iconIndex.ToString(), iconIniFilePath);
                // Hidden and System keep the INI file out of normal listings, and the System
                // attribute on the folder makes the shell read that file.
                SetIniFileAttributes(iconIniFilePath);
                SetFolderAttributes(containerPath);
            }
        }

        /// <summary>
        /// Each attribute is added only if missing, and the attributes are re-read before each
        /// write so Hidden survives when System is added.
        /// </summary>
        private static void SetIniFileAttributes(string iniFilePath)
        {
            if ((File.GetAttributes(iniFilePath) & FileAttributes.Hidden) != FileAttributes.Hidden)
            {
                File.SetAttributes(iniFilePath, File.GetAttributes(iniFilePath) | FileAttributes.Hidden);
            }

            if ((File.GetAttributes(iniFilePath) & FileAttributes.System) != FileAttributes.System)
            {
                File.SetAttributes(iniFilePath, File.GetAttributes(iniFilePath) | FileAttributes.System);
            }
        }

        private static void SetFolderAttributes(string containerPath)
        {
            if ((File.GetAttributes(containerPath) & FileAttributes.System) != FileAttributes.System)
            {
                File.SetAttributes(containerPath, File.GetAttributes(containerPath) | FileAttributes.System);
            }
        }

        private static string GetPathToDllWithIcons()
        {
            // CodeBase is a URI, so it is converted to a local path before its directory is taken.
            return Path.Combine(Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).LocalPath), Resources.DllNameWithIcons);
        }

        private bool ShouldBeIconChanged(NdSyncContainerType containerType)
        {
            return containerType == NdSyncContainerType.Repository
                || containerType == NdSyncContainerType.Cabinet
                || containerType == NdSyncContainerType.Workspace
                || containerType == NdSyncContainerType.Filter
                || containerType == NdSyncContainerType.CollaborationSpace;
        }

        private bool ShouldBeIconChanged(string rootContainerPath)
        {
            return pathHelper.NdSyncRootFolderPath == rootContainerPath;
        }
    }
}
