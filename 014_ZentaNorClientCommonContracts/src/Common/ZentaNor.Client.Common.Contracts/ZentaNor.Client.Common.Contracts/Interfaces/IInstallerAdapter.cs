/*
 * Download takes a package adapter, package info and a target folder, and returns a string.
 * Install takes the installer path, package info, an exit handler and an all-users flag.
 */
using System;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Infrastructure;

namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface IInstallerAdapter
{
    string Download(IInstallerPackageAdapter installerPackageAdapter, InstallerPackageInfo installerPackageInfo, 
        string downloadFolderPath);
    void Install(string installerFilePath, InstallerPackageInfo installerPackageInfo, 
        EventHandler installerProcessOnExitedEventHandler, bool isAllUserInstallation);
}
