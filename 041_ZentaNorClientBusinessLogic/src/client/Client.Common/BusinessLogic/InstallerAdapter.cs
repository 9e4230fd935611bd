/*
 * Downloads an installer package into a folder and starts it, choosing the command line by file
 * extension. An "msi" file runs through msiexec with a verbose log switch and optional per-machine
 * elevation, while an "exe" bootstrapper runs directly with its own log switch. The exit handler
 * is handed to the process helper and is also invoked directly when the user cancels the elevation
 * prompt. Log file names combine the current time and the package version, with characters that
 * are unusable in file names replaced.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Client.BusinessLogic
{
	public class InstallerAdapter: IInstallerAdapter
	{
        private const string Msiexec = "msiexec";
        private const string MsiCommand = "/qb /i \"{0}\"";
        private const string AllUsers = " ALLUSERS=1";
        private const string MsiExtension = "msi";
        private const string BootstrapperExtension = "exe";
        private const string RunAsAsdministrator = "runas";
        private const char UrlDelimiter = '/';
        /// <summary>
        /// Native error code reported when the user declines the runas elevation prompt.
        /// </summary>
        private const int ErrorCanceled = 1223;
        private const string MsiexecLogCommandFormat = "/l*vx \"{0}\"";
        private const string BootstrapperLogCommandFormat = "-log \"{0}\"";
        private const string MsiexecLogFileNameFormat = "install{0}.log";
        private const string BootstrapperLogFileNameFormat = "bootstrapper_install{0}.log";

        private readonly IProcessesHelper processesHelper;
        private readonly ILoggingSettings loggingSettings;

        public InstallerAdapter(IProcessesHelper processesHelper,
            ILoggingSettings loggingSettings)
		{
            this.processesHelper = processesHelper;
            this.loggingSettings = loggingSettings;
        }

        public string Download(ZentaNor.Rest.Infrastructure.IInstallerPackageAdapter installerPackageAdapter,
            InstallerPackageInfo installerPackageInfo,
            string downloadFolderPath)
        {
            var downloadFileUri = installerPackageInfo.Url;
            Guard.ArgumentNotNull(downloadFileUri, "downloadFileUri");

            // The URL is treated as host plus path without a scheme: slashes are trimmed and https
            // is prefixed only so the string parses. The file name is the last path segment, with
            // any query dropped, so "files/pkg/setup.msi/" gives "setup.msi".
            var installerFileName = Path.GetFileName(new Uri(Uri.UriSchemeHttps
                                                     + Uri.SchemeDelimiter + downloadFileUri.Trim(UrlDelimiter))?.AbsolutePath);
            Guard.ArgumentNotNull(installerFileName, "installerFileName");

            var installerFilePath = Path.Combine(downloadFolderPath, installerFileName);

            // The old file is removed so the package adapter writes to a fresh path.
            if(File.Exists(installerFilePath))
            {
                File.Delete(installerFilePath);
            }

            installerPackageAdapter.Download(installerPackageInfo, installerFilePath);

            return installerFilePath;
        }

        public void Install(string installerFilePath,
            InstallerPackageInfo installerPackageInfo,
            EventHandler installerProcessOnExitedEventHandler,
            bool isAllUserInstallation)
        {
            // The extension is compared to "msi" and "exe" by exact string equality; anything else
            // throws NotSupportedException.
            var installerFileExtension = FileNameNormalization.GetFileExtensionWithoutDot(installerFilePath);
            var processStartInfo = new ProcessStartInfo();

            try
            {
                if(installerFileExtension == MsiExtension)
                {
                    processStartInfo.FileName = Msiexec;
                    var msiCommand = string.Format(MsiCommand, installerFilePath);
                    var logCommand = GetLogCommand(installerPackageInfo.Version, false);
                    var command = string.Join(" ", msiCommand, logCommand);

                    if(isAllUserInstallation)
                    {
                        command += AllUsers;
                        // The runas verb requests elevation for a per-machine install.
                        processStartInfo.Verb = RunAsAsdministrator;
                    }

                    processesHelper.StartProcess(processStartInfo, command, installerProcessOnExitedEventHandler);
                }
                else if(installerFileExtension == BootstrapperExtension)
                {
                    processStartInfo.FileName = installerFilePath;
                    var logCommand = GetLogCommand(installerPackageInfo.Version, true);
                    // Shell execute is off for the bootstrapper, so no runas verb is used on this
                    // path.
                    processStartInfo.UseShellExecute = false;

                    processesHelper.StartProcess(processStartInfo, logCommand, installerProcessOnExitedEventHandler);
                }
                else
                {
                    throw new NotSupportedException("Installer extension is not supported");
                }
            }
            catch(Win32Exception nativeException) when(nativeException.NativeErrorCode == ErrorCanceled)
            {
                installerProcessOnExitedEventHandler?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The date text depends on culture. For a bootstrapper with version "2.4.1", this yields
        /// -log
        /// "&lt;LocalAppData&gt;\&lt;LogFolderName&gt;\bootstrapper_install&lt;time&gt;_v2.4.1.log".
        /// </summary>
        private string GetLogCommand(string version, bool isBootstrapperLogCommand)
        {
            var currentDateTime = ReplaceInvalidFileNameChars(DateTime.Now.ToString());
            version = ReplaceInvalidFileNameChars(version);

            var resultFileName = $"{currentDateTime}_v{version}";
            var resultDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), loggingSettings.LogFolderName);

            var logFileName = isBootstrapperLogCommand ? string.Format(BootstrapperLogFileNameFormat, resultFileName) : string.Format(MsiexecLogFileNameFormat, resultFileName);
            var resultFilePath = string.Join("\\", resultDirectory, logFileName);

            return isBootstrapperLogCommand ? string.Format(BootstrapperLogCommandFormat, resultFilePath) : string.Format(MsiexecLogCommandFormat, resultFilePath);
        }

        private string ReplaceInvalidFileNameChars(string originString)  //replace characters excluded by secured logging process
        {
            var invalidCharacters = Path.GetInvalidFileNameChars();
            var result = new StringBuilder(originString);

            // Each invalid file-name character and each whitespace character becomes '-', so time
            // text such as "3:04:05 PM" becomes "3-04-05-PM".
            var conflictCharacters = originString
                .Where(c => invalidCharacters.Contains(c) || char.IsWhiteSpace(c)); //need to replace whitespace characters for correct command in msiexec command line

            foreach(var originChar in conflictCharacters)
            {
                // Replace changes every occurrence, so a character listed more than once is
                // harmlessly replaced again.
                result.Replace(originChar, '-');
            }

            return result.ToString();
        }
    }
}
