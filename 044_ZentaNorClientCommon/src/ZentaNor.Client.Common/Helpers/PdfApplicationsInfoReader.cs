/*
 * Detects installed PDF software once, in the constructor, from registry values read through
 * IRegistryAdapter. Adobe Acrobat and Reader count only when their registered executable is at
 * least product major version 11; for these it records the plug-ins folder beside the executable,
 * a "major.minor" version and whether any Adobe product runs in protected mode. Nuance and Kofax
 * count as installed when their InstallPath value exists. The properties do not change after
 * construction.
 */
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Common.Helpers
{
    public class PdfApplicationsInfoReader : IPdfApplicationsInfoReader
    {
        private const string VersionFormat = "{0}.{1}";
        private const string PluginsFolder = "plug_ins";
        private const string ReaderExePath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\AcroRd32.exe";
        private const string AcrobatExePath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Acrobat.exe";

        private const string NuanceBasePath = @"Software\Nuance\PDF\V1";
        private const string NuanceRegistryKey = "InstallPath";
        private const string NuanceProcessNameConstant = "NuancePDF";

        private const string KofaxBasePath = @"Software\Kofax\PDF\V1";
        private const string KofaxRegistryKey = "InstallPath";
        private const string KofaxProcessNameConstant = "PowerPDF.exe";

        private const int MinAdobeProductVersion = 11;
        private readonly IRegistryAdapter adapter;

        public PdfApplicationsInfoReader(IRegistryAdapter adapter)
        {
            this.adapter = adapter;
            // Every property is filled here, so the reader reflects the registry as it was when it
            // was created.
            ReadInfo();
        }

        public string AcrobatPath { get; private set; }
        public string AcrobatExecutablePath { get; private set; }
        public string ReaderPath { get; private set; }
        public string ReaderExecutablePath { get; private set; }
        public string ReaderVersion { get; private set; }
        public string AcrobatVersion { get; private set; }
        public bool IsAnyAdobeProductInProtectedMode { get; private set; }
        public bool IsNuanceInstalled { get; private set; }
        public bool IsKofaxInstalled { get; private set; }
        public string NuanceProcessName => NuanceProcessNameConstant;

        public string KofaxProcessName => KofaxProcessNameConstant;


        private void ReadInfo()
        {
            // App Paths default values hold the full executable path; a missing key leaves the
            // path empty or null and skips the Adobe blocks below.
            ReaderExecutablePath = adapter.GetDefaultValue(RegistryHive.LocalMachine, ReaderExePath, false);
            AcrobatExecutablePath = adapter.GetDefaultValue(RegistryHive.LocalMachine, AcrobatExePath, false);
            IsNuanceInstalled = adapter.GetValue(RegistryHive.LocalMachine, NuanceBasePath, NuanceRegistryKey, false) != null;
            IsKofaxInstalled = adapter.GetValue(RegistryHive.LocalMachine, KofaxBasePath, KofaxRegistryKey, false) != null;

            // Below the minimum version, AcrobatPath and AcrobatVersion stay unset even though
            // AcrobatExecutablePath holds the path.
            if (!string.IsNullOrWhiteSpace(AcrobatExecutablePath) && FileVersionInfo.GetVersionInfo(AcrobatExecutablePath).ProductMajorPart >= MinAdobeProductVersion)
            {
                AcrobatPath = PreparePath(AcrobatExecutablePath);
                AcrobatVersion = GetVersionInfo(AcrobatExecutablePath);
                IsAnyAdobeProductInProtectedMode = AdobeProtectedModeHelper.CheckAnyAdobeProductIsInProtectedMode(adapter);
            }

            if (!string.IsNullOrWhiteSpace(ReaderExecutablePath) && FileVersionInfo.GetVersionInfo(ReaderExecutablePath).ProductMajorPart >= MinAdobeProductVersion)
            {
                ReaderPath = PreparePath(ReaderExecutablePath);
                ReaderVersion = GetVersionInfo(ReaderExecutablePath);
                // When both Adobe products qualify, this second check decides the protected-mode
                // flag.
                IsAnyAdobeProductInProtectedMode = AdobeProtectedModeHelper.CheckAnyAdobeProductIsInProtectedMode(adapter);
            }
        }

        /// <summary>
        /// "C:\Apps\Pdf\Reader.exe" gives "C:\Apps\Pdf\plug_ins".
        /// </summary>
        private string PreparePath(string fileName) => string.IsNullOrWhiteSpace(fileName) ? string.Empty : Path.Combine(Path.GetDirectoryName(fileName), PluginsFolder);

        private string GetVersionInfo(string fileName)
        {
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                var info = FileVersionInfo.GetVersionInfo(fileName);
                // Uses the file version here, while the version gate above uses the product
                // version; 11.0.23 gives "11.0".
                return string.Format(VersionFormat, info.FileMajorPart, info.FileMinorPart);
            }

            return string.Empty;
        }
    }
}
